/*
 * Holds one broker command's fields and gives two flat views of them: a string dictionary keyed by
 * property name and a one-line text form. Neither view validates or rejects any value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BravaTia.Shared.Public.Enums;

namespace BravaTia.BrokerClient.Models.Command
{
	public class BrokerCommandData
	{
		public string Data { get; set; }

		public string UserName { get; set; }

		public string Workstation { get; set; }

		public string Display { get; set; }

		public CheckoutPolicy Policy { get; set; }
		public string Crc { get; set; }
		public string Host { get; set; }


		/// <summary>
		/// Host is mapped to an empty string when null, but Data, Display, UserName, Workstation
		/// and Crc keep null values as they are. Policy is written by its enum name through
		/// ToString.
		/// </summary>
		public Dictionary<string, string> ToDictionary() => new Dictionary<string, string>
		{
			{ "Data", this.Data },
			{ "Display", this.Display },
			{ "UserName", this.UserName },
			{ "Workstation", this.Workstation },
			{ "Policy", this.Policy.ToString() },
			{ "Crc", this.Crc },
			{ "Host", this.Host ?? string.Empty}
		};

		/// <summary>
		/// Data is wrapped in square brackets. A null property shows as nothing, because string
		/// interpolation writes an empty piece for null.
		/// </summary>
		public override string ToString() => $"Data: [{this.Data}], " +
		                                     $"Policy: {this.Policy}, " +
		                                     $"UserName: {this.UserName}, Workstation: {this.Workstation}," +
		                                     $" Display: {this.Display}, " +
		                                     $"Crc: {this.Crc}" +
		                                     $", Host {this.Host}";
	}
}
