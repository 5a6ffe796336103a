/*
 * Sends requests to the configured endpoint as JSON wrapped in a small XML envelope, and reads the
 * reply the same way. Each request object is serialized to JSON and placed as the text of a
 * MESSAGE element under a ULM root with a type attribute, then posted as application/xml. From the
 * reply, the first MESSAGE element's text is deserialized into the response type. Response types
 * need a public parameterless constructor, because a default instance is returned when there is no
 * reply content or the MESSAGE text is empty.
 */
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Enum;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;
using Serilog;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BravaTia.ExtPlatformService.Workers
{
    public class JalderenApiWorker : IJalderenApiWorker
    {
        private readonly IWritableOptions<ExtPlatformServiceConfig> _writableConfig;
        
        public JalderenApiWorker(IWritableOptions<ExtPlatformServiceConfig> writableConfig)
        {
            _writableConfig = writableConfig;
        }

        public async Task<JalderenSyncResponse> RunJalderenSync(JalderenSyncRequest request)
        {
            // Exceptions from the post or from parsing reach the caller unchanged.
            return await SendJsonToJalderen<JalderenSyncRequest, JalderenSyncResponse>(request, RequestType.Sync);
        }
        
        /// <summary>
        /// Unlike RunJalderenSync, any failure becomes an error response here instead of an exception.
        /// </summary>
        public async Task<BaseApiResponse> RunKeepAlive(ConnectionTestRequest request)
        {
            try
            {
                return await SendJsonToJalderen<ConnectionTestRequest, BaseApiResponse>(request, RequestType.KeepAlive);
            }
            catch (Exception e)
            {
                return new BaseApiResponse { HasError = true, ErrorMessage = e.Message ?? "" };
            }
        }

        private async Task<TResponse> SendJsonToJalderen<TRequest, TResponse>(TRequest obj, RequestType type)
        {
            var json = JsonConvert.SerializeObject(obj);
            var xmlStr = GetJalderenMessageXmlString(json, type);
            return await PostToJalderen<TResponse>(xmlStr);
        }

        private async Task<T> PostToJalderen<T>(string strXml)
        {
            // Default instance returned when the reply has no content; Activator requires T to
            // have a parameterless constructor.
            var response = (T) Activator.CreateInstance(typeof(T));
            try
            {
                var content = new StringContent(strXml, Encoding.UTF8, "application/xml");
                // A new HttpClient is created and disposed for every post.
                using (var client = new HttpClient())
                {
                    // Timeout in whole seconds from configuration; for example, 120 gives a
                    // two-minute limit for the whole request.
                    client.Timeout = new TimeSpan(0, 0, _writableConfig.Value.SyncRequestTimeoutSec);
                    var responseMessage = await client.PostAsync(_writableConfig.Value.GetJalderenUrl(), content);
                    // The HTTP status code is not examined; whatever body comes back is parsed, so
                    // a reply that is not valid XML throws in the parser.
                    if (responseMessage?.Content != null)
                    {
                        var responseContent = await responseMessage.Content.ReadAsStringAsync();
                        response = GetResponseFromJalderen<T>(responseContent);
                    }
                }
            }
            catch (Exception e)
            {
                Log.ForContext<JalderenApiWorker>().Error("Error PostToJalderen. strXml=" + strXml + ", error message=" + e.Message);
                throw;
            }


            return response;
        }

        private T GetResponseFromJalderen<T>(string responseContent)
        {
            var response = (T)Activator.CreateInstance(typeof(T));
            try
            {
                var document = XDocument.Parse(responseContent);
                // Only the first MESSAGE element anywhere in the document is used; if there is
                // none or its text is empty, the default instance is returned.
                var message = document.Descendants("MESSAGE").FirstOrDefault()?.Value;
                if (!string.IsNullOrEmpty(message))
                    response = JsonConvert.DeserializeObject<T>(message);
            }
            catch (Exception e)
            {
                Log.ForContext<JalderenApiWorker>().Error("Error GetResponseFromJalderen. responseContent=" + responseContent + ", error message=" + e.Message);
                throw;
            }

            return response;
        }

        private string GetJalderenMessageXmlString(string content, RequestType type)
        {
            // The JSON is added as element text, so characters such as < and & are escaped in the
            // output; for example, a Sync request yields <ULM><MESSAGE
            // type="Sync">{...}</MESSAGE></ULM>.
            var document = new XDocument(
                new XElement("ULM",
                    new XElement("MESSAGE",
                        new XAttribute("type", type.ToString()),
                        content)));
            // XDocument.ToString leaves out the XML declaration.
            return document.ToString();
        }

    }
}
