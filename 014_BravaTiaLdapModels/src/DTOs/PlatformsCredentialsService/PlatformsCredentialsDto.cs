/*
 * Bundles one platform type with a slot for each supported platform's credential class. Nothing in
 * the class ties PlatformType to a slot, and nothing forces the other slots to stay empty. A
 * reader should therefore check the slot that matches the type, and expect every other slot to be
 * null unless a caller filled it.
 */
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class PlatformsCredentialsDto
    {
        /// <summary>
        /// This is only a tag: setting it neither selects nor checks any credential slot below.
        /// </summary>
        public PlatformType PlatformType { get; set; }
        public AzureAdCredentials AzureCredentials { get; set; }
        public GoogleAnalyticsCredentials GoogleAnalyticsCredentials { get; set; }
        public FirebaseCredentials FirebaseCredentials { get; set; }
        public GitLabCredentials GitLabCredentials { get; set; }
        public SalesForceCredentials SalesForceCredentials { get; set; }
        public GithubCredentials GithubCredentials { get; set; }
        public FrontEggCredentials FrontEggCredentials { get; set; }
        public CloudFlareCredentials CloudFlareCredentials { get; set; }
        public AwsDirectoryCredentials AwsDirectoryCredentials { get; set; }
        public BuddyCredentials BuddyCredentials { get; set; }
        public OdooCredentials OdooCredentials { get; set; }
        public JiraCredentials JiraCredentials { get; set; }
        public FloatCredentials FloatCredentials { get; set; }
        public SmartsheetCredentials SmartsheetCredentials { get; set; }
        public YoutrackCredentials YoutrackCredentials { get; set; }
        public SentryCredentials SentryCredentials { get; set; }
    }
}
