/*
 * Uploads license data to the target servers. Three command key strings cover the plain, reread
 * and restart variants. The upload type is nullable but defaults to ReRead.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Request
{
    public class DeployLicenseFileRequest : BrokerCommandRequestBase
    {
        public const string COMMAND_KEY = "upload_license_file";
        public const string COMMAND_KEY_REREAD = "upload_license_file_reread";
        public const string COMMAND_KEY_RESTART = "upload_license_file_restart";

        public string LicenseData { get; set; } = null;

        public LicenseFileUploadType? LicenseUploadType { get; set; } = LicenseFileUploadType.ReRead;
    }
}
