/*
 * External platforms, numbered from 0 to 15; PlatformsCredentials tags each stored credential with
 * one of them.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum PlatformType
    {
        GoogleAnalytics = 0,
        Firebase = 1,
        AzureAd = 2,
        Gitlab = 3,
        SalesForce = 4,
        Github = 5,
        FrontEgg = 6,
        CloudFlare = 7,
        AwsDirectory = 8,
        Buddy = 9,
        Odoo = 10,
        Jira = 11,
        Float = 12,
        Smartsheet = 13,
        Youtrack = 14,
        Sentry = 15
    }
}
