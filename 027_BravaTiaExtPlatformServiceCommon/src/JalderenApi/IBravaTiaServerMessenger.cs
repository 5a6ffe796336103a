/*
 * Contract for sending XML requests to a BravaTia server and for forwarding API responses as
 * alerts, optionally for a named customer.
 */
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Response;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BravaTia.ExtPlatformService.Common.JalderenApi;

public interface IBravaTiaServerMessenger
{
	Task<BaseResponse> SendMessage(XDocument request, bool refreshSession = false);

	Task SendAlertToJalderen(BaseApiResponse response, string customerName = "");
}
