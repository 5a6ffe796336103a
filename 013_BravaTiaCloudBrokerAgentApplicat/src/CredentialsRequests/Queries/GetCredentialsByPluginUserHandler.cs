/*
 * Lists the screenshot files saved for one plugin and user under the log folder in the current
 * directory. Handle builds the plugin log folder from the customer name, or from the tenant id in
 * the request settings when no customer is given, and appends a screenshots subfolder.
 * CheckScreenshots then finds PNGs whose names start with the cleaned user name and the plugin
 * name. Each match becomes a FileInfoDto pairing the bare file name with its full path. A missing
 * folder, an empty user name or a file-system error yields an empty list rather than an exception.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using System.IO;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries
{
    public record GetCredentialsByPluginUserQuery(Plugins.BaseModels.Enums.PluginType Plugin, string UserName, string CustomerName = null) : IRequest<List<FileInfoDto>>
    {
    }

    public class GetCredentialsByPluginUserHandler : IRequestHandler<GetCredentialsByPluginUserQuery, List<FileInfoDto>>
    {
        private readonly IServiceRequestSettings _serviceRequest;

        #region ctor

        public GetCredentialsByPluginUserHandler(IServiceRequestSettings serviceRequest)
        {
            _serviceRequest = serviceRequest;
        }

        #endregion ctor

        public Task<List<FileInfoDto>> Handle(GetCredentialsByPluginUserQuery request, CancellationToken cancellationToken)
        {
            var result = new List<FileInfoDto>();

            // Without a user name there is no prefix to search for, so the empty list returns
            // before any disk access.
            if (string.IsNullOrEmpty(request.UserName))
            {
                return Task.FromResult(result);
            }

            // CustomerName wins over TenantId when set; GetCustomerNameValue later treats an empty
            // value or "none" as no customer.
            var loggingPluginFolderPath = GetLoggingPluginFolderPath(request.CustomerName ?? _serviceRequest.TenantId, request.Plugin.ToString());
            var pluginScreenshotsPath = Path.Combine(loggingPluginFolderPath, "screenshots");
            var screenShots = CheckScreenshots(pluginScreenshotsPath, request.Plugin.ToString(), request.UserName);

            foreach (var item in screenShots)
            {
                result.Add(new FileInfoDto(item.Replace(pluginScreenshotsPath + "\\", string.Empty), item));
            }

            return Task.FromResult(result);
        }

        private List<string> CheckScreenshots(string screenShotsPath, string pluginName, string userName)
        {
            try
            {
                if (!Directory.Exists(screenShotsPath))
                {
                    return new List<string>();
                }

                var partialScreenShotName = GetPartialTenantScreenShotName(pluginName, userName);

                // For user "a:b" and plugin AutodeskCloud the pattern is "ab_AutodeskCloud_*.png".
                // The descending order on full paths puts names that compare higher first.
                var files = Directory.GetFiles(screenShotsPath, $"{partialScreenShotName}_*.png")
                    .Where(x => x.Contains(partialScreenShotName))
                    .OrderByDescending(x => x);

                var result = new List<string>();
                result.AddRange(files);

                return result;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        private string GetUserName(dynamic credentials, Type objType)
        {
            var item = (IDictionary<string, object>)credentials;
            var property = objType.GetProperties().FirstOrDefault(x => x.Name == "Username");
            if (property != null)
            {
                var name = property.Name;
                var value = item[name];
                return (string)value;
            }

            return string.Empty;
        }

        private string GetPartialTenantScreenShotName(string pluginName, string userName)
        {
            // Characters that Windows forbids in file names are stripped from the user name so the
            // prefix can occur in a file name. The plugin name is used as is.
            return $"{RemoveSpecialCharacters(RemoveSpecialCharacters(userName))}_{pluginName}";
        }

        private static readonly char[] _specialCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        private static string RemoveSpecialCharacters(string input) => _specialCharacters.Aggregate(input, (current, specialChar) => current.Replace(specialChar.ToString(), string.Empty));

        private static string GetLoggingPluginFolderPath(string customerName, string pluginName)
        {
            var customerNameValue = GetCustomerNameValue(customerName);
            var pluginFolderName = GetPluginFolderName(customerNameValue, pluginName);
            // With a customer this gives
            // <cwd>/logs/Plugin/<customer>/Plugin_<plugin>_LOG_<customer>. Without one the
            // customer segment is empty, Path.Combine skips it, and the result is
            // <cwd>/logs/Plugin/Plugin_<plugin>_LOG.
            return Path.Combine(Environment.CurrentDirectory, "logs", "Plugin", customerNameValue, pluginFolderName);
        }

        private static string GetCustomerNameValue(string customerName)
        {
            // The match with "none" ignores case, so "None" and "NONE" also mean no customer.
            if (string.IsNullOrEmpty(customerName) || string.Equals(customerName, "none", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            return customerName;
        }

        private static string GetPluginFolderName(string customerName, string pluginName)
        {
            return !string.IsNullOrEmpty(customerName) ? $"Plugin_{pluginName}_LOG_{customerName}" : $"Plugin_{pluginName}_LOG";
        }
    }
}
