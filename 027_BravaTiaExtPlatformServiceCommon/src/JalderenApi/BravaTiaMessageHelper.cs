/*
 * Builds the XML messages sent to the BravaTia server and turns its XML replies into typed
 * response objects. The Build methods wrap a message type and a CDATA payload in a ULM/MESSAGE
 * envelope, and some of them add a customerid element. Before sending, AddSessionIdToMessage
 * inserts or updates a SESSION element in that document. ParseResponse reads the MESSAGE type
 * attribute and chooses a success, error, session or connection-details result. Any parse failure
 * or unknown type becomes a BadResponse error. The AnalyzeResponse methods are a separate path
 * built on XmlDocument that return the message type and, optionally, one element's value.
 */
using System.Xml;
using BravaTia.ExtPlatformService.Models.BravaTia;
using System.Xml.Linq;
using Serilog;

namespace BravaTia.ExtPlatformService.Common.JalderenApi
{
    public static class BravaTiaMessageHelper
    {
        /// <summary>
        /// Emits one element per entry in dictionary order, so {A:"1", B:"2"} gives
        /// "&lt;A&gt;1&lt;/A&gt;&lt;B&gt;2&lt;/B&gt;", and an empty dictionary gives an empty
        /// string.
        /// </summary>
        public static string GenerateRequestBodyParameters(Dictionary<string, string> parameters)
        {
            var result = string.Empty;
            foreach (var parameter in parameters)
            {
                result += $"<{parameter.Key}>{parameter.Value}</{parameter.Key}>";
            }

            return result;
        }

        /// <summary>
        /// Fills MessageType and also reads the text of the SESSIONID element into Value.
        /// </summary>
        public static ResponseAnalyze<string> AnalyzeResponseAndSession(string response)
        {
            return AnalyzeMessageResponse<string>(response, "SESSIONID");
        }
        /// <summary>
        /// Only MessageType is filled; Value stays null.
        /// </summary>
        public static ResponseAnalyze<string> AnalyzeResponse(string response)
        {
            return AnalyzeMessageResponse<string>(response);
        }

        /// <summary>
        /// LoadXml throws XmlException on malformed text, and that exception reaches the caller.
        /// The type comes from the first MESSAGE element's "type" attribute; if that element lacks
        /// the attribute, the indexer returns null and reading .Value throws.
        /// </summary>
        private static ResponseAnalyze<T> AnalyzeMessageResponse<T>(string response, string valueInResponse = null)
        {
            var result = new ResponseAnalyze<T>();
            var doc = new XmlDocument();
            doc.LoadXml(response);
            if (doc != null)
            {
                var nodes = doc.GetElementsByTagName("MESSAGE");
                if (nodes.Count > 0)
                {
                    result.MessageType = nodes[0].Attributes["type"].Value;
                }

                // Without an element name, Value keeps default(T).
                if (!string.IsNullOrWhiteSpace(valueInResponse))
                {
                    nodes = doc.GetElementsByTagName(valueInResponse);
                    if (nodes.Count > 0)
                    {
                        result.Value = (T)GetValueFromElement(nodes);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// One matching node returns whatever the element overload gives, either its text or a
        /// flag. With several nodes, the result is true as soon as any element evaluates to true,
        /// otherwise false.
        /// </summary>
        private static object GetValueFromElement(XmlNodeList messageNodes)
        {
            if (messageNodes.Count == 1)
            {
                return GetValueFromElement((XmlElement)messageNodes[0]);
            }
            for (int i = 0; i < messageNodes.Count; i++)
            {
                if ((bool)GetValueFromElement((XmlElement)messageNodes[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An element without attributes yields its InnerText as a string. With attributes it
        /// yields a bool that is true only when the first attribute's text is "ServiceNow" and the
        /// second's is "True", so attribute order matters. For example, &lt;X a="ServiceNow"
        /// b="True"/&gt; gives true. If there is only one attribute, Attributes[1] is null and the
        /// access throws.
        /// </summary>
        private static object GetValueFromElement(XmlElement element)
        {
            if (!element.HasAttributes)
            {
                return element.InnerText;
            }
            else 
            {
                return element.Attributes[0].InnerText == "ServiceNow" && element.Attributes[1].InnerText == "True";
            }
        }

        /// <summary>
        /// Produces &lt;ULM&gt;&lt;MESSAGE type="..." plus fixed formatting
        /// attributes&gt;&lt;![CDATA[content]]&gt;&lt;/MESSAGE&gt;&lt;/ULM&gt;. CDATA lets JSON
        /// payloads pass through without being read as markup. A non-empty customerName adds
        /// &lt;customerid&gt; as a sibling of MESSAGE under ULM.
        /// </summary>
        private static XDocument BuildBaseMessage(string messageType, string content = "", string customerName = "")
        {
            var doc = new XDocument(
                new XElement("ULM",
                    new XElement("MESSAGE",
                        new XAttribute("type", messageType),
                        new XAttribute("thousands_separator", ","),
                        new XAttribute("timezone", ""),
                        new XAttribute("timeformat", "dd/mm/yyyy hh:mm:ss"),
                        new XAttribute("decimalseparator", "."),
                        new XCData(content))));

            // A null or empty customerName leaves out the customerid element entirely.
            if (string.IsNullOrEmpty(customerName)) return doc;
            doc?.Element("ULM")?.Add(new XElement("customerid", customerName));
            
            return doc;
        }

        /// <summary>
        /// Does nothing for a null sessionId. An existing SESSION element anywhere in the document
        /// is updated in place, otherwise a new one is appended to the root. Because of this,
        /// calling it twice on the same request, as the retry in SendMessage does, replaces the id
        /// instead of adding a second element. SingleOrDefault throws if the document already holds
        /// more than one SESSION element.
        /// </summary>
        public static void AddSessionIdToMessage(XDocument doc, string sessionId, bool refresh)
        {
            if (sessionId == null) return;

            var sessionElement = doc.Descendants().SingleOrDefault(e => e.Name == "SESSION");
            if (sessionElement != null)
            {
                // The null-conditional calls only overwrite attributes that already exist; a
                // SESSION element missing either attribute does not get it created.
                sessionElement.Attribute("sessionId")?.SetValue(sessionId);
                sessionElement.Attribute("refresh")?.SetValue(refresh);
            }
            else
            {
                doc.Root.Add(
                    new XElement("SESSION",
                        new XAttribute("sessionId", sessionId),
                        new XAttribute("refresh", refresh)));
            }
        }

        public static XDocument BuildGetBravaTiaStatusForServiceNow()
        {
            return BuildBaseMessage("GetBravaTiaStatusForServiceNow", "", "");
        }

        public static XDocument BuildGetServiceNowIntegrationDetailsMessage(bool runETL, string customerName = "")
        {
            // bool.ToString puts "True" or "False" into the CDATA payload.
            return BuildBaseMessage("GetServiceNowIntegrationDetails", runETL.ToString(), customerName);
        }

        /// <summary>
        /// The JSON text travels as the CDATA content with no customer element.
        /// </summary>
        public static XDocument BuildExternalPlatformKeepAliveMessage(string kestrelJson)
        {
            return BuildBaseMessage("ExternalPlatformKeepAlive", kestrelJson, "");
        }

        public static XDocument BuildEtlInvokeMessage(string responseJson, string customerName = "")
        {
            return BuildBaseMessage("ServiceNowEtlInvoke", responseJson, customerName);
        }

        public static XDocument BuildEtlDbConnectionErrorMessage(string responseJson, string customerName = "")
        {
            return BuildBaseMessage("ServiceNowEtlDbConnectionError", responseJson, customerName);
        }

        /// <summary>
        /// Uses a different shape from BuildBaseMessage. MESSAGE carries only the type attribute,
        /// NAME and PWD are direct children of ULM, and the password sits in CDATA. The logging
        /// mask in WebRequestHelper looks for elements at exactly /ULM/NAME and /ULM/PWD.
        /// </summary>
        public static XDocument BuildUserAuthenticationMessage(string userName, string password)
        {
            var doc = new XDocument(
                new XElement("ULM",
                    new XElement("MESSAGE", new XAttribute("type", "UserAuthentication")),
                    new XElement("NAME", userName),
                    new XElement("PWD", new XCData(password))));
            return doc;
        }

        /// <summary>
        /// Every failure comes back as an ErrorResponse rather than an exception, so callers only
        /// need to switch on the returned type.
        /// </summary>
        public static BaseResponse ParseResponse(string response)
        {
            BaseResponse message = null;
            try
            {
                var doc = XDocument.Parse(response);
                // Single throws when the reply has no MESSAGE element or more than one, and the
                // catch below turns that into BadResponse. A missing type attribute gives null and
                // falls to the default branch.
                switch (doc.Descendants().Single(e => e.Name == "MESSAGE")?.Attribute("type")?.Value)
                {
                    case "Success":
                        message = new SuccessResponse();
                        break;
                    case "Error":
                        message = AnalyzeErrorMessage(doc);
                        break;
                    case "SessionAuthenticationID":
                        message = AnalyzeTokenMessage(doc);
                        break;
                    case "ServiceNowIntegrationDetails":
                        message = AnalyzeServiceNowIntegrationDetails(doc);
                        break;

                    // An unrecognised message type keeps the whole raw reply as the error text.
                    default:
                        message = new ErrorResponse
                        {
                            ErrorType = ErrorTypes.BadResponse,
                            ErrorMessage = response
                        };
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unknown response format:{0}{1}", Environment.NewLine, response);
                message = new ErrorResponse
                {
                    ErrorType = ErrorTypes.BadResponse,
                    ErrorMessage = response
                };
            }

            return message;
        }

        /// <summary>
        /// Each field uses SingleOrDefault, so a missing element gives null and a duplicated one
        /// throws; ParseResponse catches that throw as BadResponse. Convert.ToBoolean gives false
        /// for a null INTEGRATED_SECURITY, accepts "true" in any case, and throws FormatException
        /// on other text. A SYNC_ID that is not an integer also throws.
        /// </summary>
        private static BravaTiaServerConnectionDetails AnalyzeServiceNowIntegrationDetails(XDocument doc)
        {
            var dbType = doc.Descendants().SingleOrDefault(e => e.Name == "DB_TYPE")?.Value;
            var dbName = doc.Descendants().SingleOrDefault(e => e.Name == "DB_NAME")?.Value;
            var host = doc.Descendants().SingleOrDefault(e => e.Name == "HOST")?.Value;
            var port = doc.Descendants().SingleOrDefault(e => e.Name == "PORT")?.Value;
            var integratedSecurity = Convert.ToBoolean(doc.Descendants().SingleOrDefault(e => e.Name == "INTEGRATED_SECURITY")?.Value);
            var userName = doc.Descendants().SingleOrDefault(e => e.Name == "USER")?.Value;
            var password = doc.Descendants().SingleOrDefault(e => e.Name == "PWD")?.Value;
            var instanceName = "";
            var syncIdString = doc.Descendants().SingleOrDefault(e => e.Name == "SYNC_ID")?.Value;
            if(!int.TryParse(syncIdString, out var syncId))
                throw new Exception("AnalyzeServiceNowIntegrationDetails error. Wrong SYNC_ID value=" + syncIdString);

            // A host with exactly one backslash is split into host and instance: "db01\SQLEXPRESS"
            // becomes host "db01" and instance "SQLEXPRESS". No backslash, or two or more, leaves
            // the host unchanged and the instance empty.
            var hostWithInstanceName = host?.Split("\\".ToCharArray());
            
            if (hostWithInstanceName is {Length: 2})
            {
                host = hostWithInstanceName[0];
                instanceName = hostWithInstanceName[1];
            }
            var customerName = doc.Descendants().SingleOrDefault(e => e.Name == "CUSTOMER_NAME")?.Value;
            return new BravaTiaServerConnectionDetails
            {
                DbType = dbType,
                Host = host,
                InstanceName = instanceName,
                DbName = dbName,
                IntegratedSecurity = integratedSecurity,
                Password = password,
                Port = port,
                UserName = userName,
                SyncId = syncId,
                CustomerName = customerName
            };
        }

        /// <summary>
        /// A reply without a SESSIONID element still yields a session response, with SessionId set
        /// to null.
        /// </summary>
        private static BaseResponse AnalyzeTokenMessage(XDocument doc)
        {
            var session = doc.Descendants().SingleOrDefault(e => e.Name == "SESSIONID")?.Value;
            return new SessionAuthenticationResponse
            {
                SessionId = session
            };
        }

        /// <summary>
        /// Matches the MESSAGE element's full text exactly and case-sensitively. Only the Firebird,
        /// license and Custom cases keep the text as ErrorMessage. NoSession is the type that makes
        /// SendMessage log in again.
        /// </summary>
        private static ErrorResponse AnalyzeErrorMessage(XDocument doc)
        {
            var message = doc.Descendants().Single(e => e.Name == "MESSAGE")?.Value;
            switch (message)
            {
                case "Session does not exist or expired. Please login":
                    return new ErrorResponse { ErrorType = ErrorTypes.NoSession };
                case "Invalid password":
                    return new ErrorResponse { ErrorType = ErrorTypes.InvalidCredentials };
                case "Unknown Request Error":
                    return new ErrorResponse { ErrorType = ErrorTypes.UnknownClientRequestError };
                // The apostrophe here is a typographic one, and the server text must contain that
                // same character to match.
                case "BravaTia Server with Firebird DB doesn’t support External Platform":
                    return new ErrorResponse { ErrorType = ErrorTypes.FirebirdNotSupported, ErrorMessage = message };
                case "BravaTia license missing ServiceNow feature.":
                    return new ErrorResponse { ErrorType = ErrorTypes.LicenseMissingSnow, ErrorMessage = message };
                case "Server Error":
                    return new ErrorResponse { ErrorType = ErrorTypes.BravaTiaInternalError };
                default:
                    return new ErrorResponse { ErrorType = ErrorTypes.Custom, ErrorMessage = message };
            }
        }
    }
}
