/*
 * Turns a status string reported by a local ETL run into a response object and forwards it as JSON
 * to the BravaTia server through the messenger. Status strings are matched exactly and
 * case-sensitively, and unrecognized text is forwarded as an error carrying that text. Send
 * failures are logged and not rethrown, so ProcessEtlStatus completes even when the server cannot
 * be reached.
 */
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.JalderenApi;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Response;
using Serilog;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using BravaTia.ExtPlatformService.Models.Enum;

namespace BravaTia.ExtPlatformService.Workers
{
    public class LocalEtlRequestWorker : BaseWorker, IEtlRequestWorker
    {
        private readonly IBravaTiaServerMessenger _messenger;

        public LocalEtlRequestWorker(IBravaTiaServerMessenger messenger)
        {
            _messenger = messenger;
        }

        public async Task ProcessEtlStatus(EtlResponse status)
        {
            Log.ForContext<LocalEtlRequestWorker>().Information($"ETL sync status message: {status}");

            // The sync id is copied first so every outcome, success or error, identifies its run.
            var response = new BaseApiResponse { SyncId = status.SyncId };

            switch (status.SyncStatus)
            {
                // Both success texts are forwarded verbatim as Message.
                case "Sync started successfully":
                case "Sync completed":
                    response.HasError = false;
                    response.Message = status.SyncStatus;
                    break;

                case "Error connecting DB":
                    response.HasError = true;
                    response.ErrorCode = ResponseError.ErrorConnectingDb;
                    response.ErrorMessage = "BravaTia ServiceNow Adapter ETL failed to connect BravaTia Server DB";
                    break;

                case "Sync failed":
                    response.HasError = true;
                    response.ErrorCode = ResponseError.EtlFailed;
                    response.ErrorMessage = "ETL failed during running the sync";
                    break;

                // Any other status, including null, becomes an Other error whose message is the
                // status text itself.
                default:

                    response.HasError = true;
                    response.ErrorCode = ResponseError.Other;
                    response.ErrorMessage = status.SyncStatus;
                    break;
            }

            await SendEtlStatusToServer(response);
        }

        private async Task SendEtlStatusToServer(BaseApiResponse response)
        {
            // Serialization happens outside the try, so only failures in building or sending the
            // message are caught and logged.
            string json = JsonConvert.SerializeObject(response);
            try
            {
                XDocument jalderenRequest = BravaTiaMessageHelper.BuildEtlInvokeMessage(json, "");
                await _messenger.SendMessage(jalderenRequest, false);
            }
            catch(Exception e)
            {
                Log.ForContext<LocalEtlRequestWorker>().Error(e, "Error sending request to BravaTia. json=" + json);
            }
        }
    }
}
