/*
 * Reports which users succeeded and which failed, as string lists the constructor creates empty,
 * along with an optional error message.
 */
using System.Collections.Generic;

namespace BravaTia.BrokerClient.Models.OdsEvents
{
	public record UsersResponse
	{
		public IList<string> SucceededUsers { get; set; }

		public IList<string> FailedUsers { get; set; }

		/// <summary>
		/// HasError depends only on ErrorMessage. Failed users with no message, or an empty
		/// message, still give false.
		/// </summary>
		public bool HasError => !string.IsNullOrEmpty(this.ErrorMessage);

		public string ErrorMessage { get; set; }

		public UsersResponse()
		{
			this.SucceededUsers = new List<string>();
			this.FailedUsers = new List<string>();
		}
	}
}
