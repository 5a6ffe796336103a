/*
 * Requests license file data for one server host and port. It carries a read interval, a logs-only
 * switch, an optional output format, LmType as text, and the files themselves, each given as path,
 * data, CRC and CRC status.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.LicenseFiles;

namespace BravaTia.BrokerClient.Models.LicenseFiles
{
    public class BrokerLicenseFilesRequest: BaseBrokerRequest
    {
        public int Port { get; set; }
        public int ReadInterval { get; set; }
        public string ServerHost { get; set; }

        public bool IsLogsOnly { get; set; }
        public List<LicenseFileDto> LicenseFileList {  get; set; }

		/// <summary>
		/// Both attributes fix the JSON name to OutputFormat, so Newtonsoft and System.Text.Json
		/// use the same key even if a naming policy would otherwise rename it.
		/// </summary>
		[JsonProperty("OutputFormat")]
		[JsonPropertyName("OutputFormat")]
        public BrokerOutPutFormat? OutputFormat { get; set; }

        public string LmType { get; set; }

    }

    public class LicenseFileDto
    {
        public string LicenseFilePath { get; set; } = null;

        public string Data { get; set; } = null;

        public string CrcStatus { get; set; } = null;

        /// <summary>
        /// Crc is a long here, while LicenseFile keeps its Crc as a string.
        /// </summary>
        public long Crc { get; set; }
    }
}
