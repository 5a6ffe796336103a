namespace BravaTia.BrokerClient.Models.LicenseFiles
{
	/// <summary>
	/// Unlike LicenseFileDto, the CRC here is held as a string.
	/// </summary>
	public class LicenseFile
	{
		/// <summary>
		/// License file path
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// License file CRC
		/// </summary>
		public string Crc { get; set; }

		public string CrcStatus { get; set; }

		public string Data { get; set; }
	}
}
