/*
 * Lists every credential stored for a plugin type and maps each one to ExternalCredentialsDto with
 * its SSO dropdown options and a flag for whether log screenshots can be shown. The flag starts
 * from the plugin's PluginOptionAttribute. It stays true only when a screenshots folder exists
 * under that plugin's log directory and holds a matching PNG. The log directory is built from the
 * working directory, the customer name (or tenant id) and the plugin name.
 */
using AutoMapper;

using MediatR;

using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public record GetCredentialsByPluginQuery(PluginType Plugin, string CustomerName = null) : IRequest<CredentialsResponseDto>;



public class GetCredentialsByPluginHandler : IRequestHandler<GetCredentialsByPluginQuery, CredentialsResponseDto>
{
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IPersistorService _persistorService;
    private readonly IMapper _mapper;
    /// <summary>
    /// These characters are stripped from names before the names go into file search patterns. They
    /// are the characters Windows does not allow in file names.
    /// </summary>
    private static readonly char[] _specialCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
    public GetCredentialsByPluginHandler(IServiceRequestSettings serviceRequest, IPersistorService persistorService, IMapper mapper)
    {
        _serviceRequest = serviceRequest;
        _persistorService = persistorService;
        _mapper = mapper;
    }

    public Task<CredentialsResponseDto> Handle(GetCredentialsByPluginQuery request, CancellationToken cancellationToken)
    {
        CredentialsResponseDto response = new CredentialsResponseDto();
        var isActivated = true;

        var credlist = _persistorService.GetCredentialsByPlugin(request.Plugin);

        response.CredentialsList = credlist.Select(x => {

            ExternalCredentialsDto cre = _mapper.Map<ExternalCredentialsDto>(x);

            // Every plugin type that is listed must carry a PluginOptionAttribute, because
            // CredentialType and IsScreenShotEnable are read from it without a null check.
            var typeOfPlugin = cre.PluginType.GetCustomAttribute<PluginOptionAttribute>();
            var credenitialType = typeOfPlugin.CredentialType;
            object credentials = cre.Credentials;
            var isScreenShotEnable = typeOfPlugin.IsScreenShotEnable;
            
            // The user name passed here is empty, so the file pattern becomes "_" plus the plugin
            // name. For AutodeskCloud that gives "_AutodeskCloud_*.png".
            isScreenShotEnable = CheckforFilesAsync(isScreenShotEnable, request, "");

            cre.Credentials = credentials;
            cre.IsLogScreenshotEnable = isScreenShotEnable;
            cre.UserName = "";
            cre.SSODorpDownDto = GetSSODorpDown(cre.PluginType);

            if (!isActivated)
            {
                cre.ScanStatus.Status = SyncStatus.Pending;
            }

            return cre; ;
        }).ToList();
        
        return Task.FromResult(response);
    }

    private static SSODorpDownDto GetSSODorpDown(PluginType pluginType)
    {
        if (!PluginOptionAttribute.IsSSOAvailable(pluginType))
        {
            return new SSODorpDownDto() { Options = [] };
        }
        if (pluginType != PluginType.AutodeskCloud)
        {
            return new SSODorpDownDto() { Options = [] };
        }

        return new SSODorpDownDto() { Options = AutodeskAuthFactory.GetAvailableAuthMethods() };
    }
    /// <summary>
    /// Returns without touching the disk when the attribute turns screenshots off. When the request
    /// has no customer name, the folder uses the tenant id from the service settings.
    /// </summary>
    private bool CheckforFilesAsync(bool isScreenShotEnable, GetCredentialsByPluginQuery request, string userName)
    {
        if (isScreenShotEnable == false)
        {
            return false;
        }

        string screenShotsPath = Path.Combine(GetLoggingPluginFolderPath((request.CustomerName ?? _serviceRequest.TenantId), request.Plugin.ToString()), "screenshots");

        if (Directory.Exists(screenShotsPath))
        {
            return CheckScreenshots(screenShotsPath, request.Plugin.ToString(), userName);
        }

        return false;
    }

    /// <summary>
    /// Any I/O error while listing the files counts as no screenshots and is not thrown.
    /// </summary>
    private bool CheckScreenshots(string screenShotsPath, string pluginName, string userName)
    {
        try
        {
            if (!Directory.Exists(screenShotsPath))
            {
                return false;
            }
            else
            {
                var name = GetPartialTenantScreenShotName(pluginName, userName);
                var exist = Directory.GetFiles(screenShotsPath, name + "_*.png")
                        .Where(x => x.Contains(name))
                        .OrderByDescending(x => x).Any();

                return exist;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    private string GetUserName(object credentials, Type objType)
    {
        var res = (IDictionary<string, object>)credentials;
        var UsernameProperty = objType.GetProperties().FirstOrDefault(x => x.Name == "Username");
        if (UsernameProperty != null)
        {
            return RemoveSpecialCharacters((string)res[UsernameProperty.Name]);
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds the start of a screenshot file name: the cleaned user name, an underscore, then the
    /// plugin name. For example, user "a:b" with plugin "X" gives "ab_X".
    /// </summary>
    private string GetPartialTenantScreenShotName(string pluginName, string userName)
    {
        
        return RemoveSpecialCharacters(RemoveSpecialCharacters(userName)) + "_" + pluginName;
    }

    /// <summary>
    /// Removes each listed character in turn, so "my/co*" becomes "myco". A null input throws from
    /// Replace.
    /// </summary>
    private static string RemoveSpecialCharacters(string input)
    {
        return _specialCharacters.Aggregate(input, (current, specialChar) => current.Replace(specialChar.ToString(), string.Empty));
    }

    /// <summary>
    /// For customer "c1" and plugin "P" the path is cwd/logs/Plugin/c1/Plugin_P_LOG_c1. With no
    /// customer, the customer segment is empty, and Path.Combine leaves out empty parts, which
    /// gives cwd/logs/Plugin/Plugin_P_LOG.
    /// </summary>
    private static string GetLoggingPluginFolderPath(string customerName, string pluginName)
    {
        string customerNameValue = GetCustomerNameValue(customerName);
        string pluginFolderName = GetPluginFolderName(customerNameValue, pluginName);

        return Path.Combine(Environment.CurrentDirectory, "logs", "Plugin", customerNameValue, pluginFolderName);
    }

    private static string GetCustomerNameValue(string customerName)
    {
        // A customer name that is null, empty or "none" (in any case) is treated as no customer.
        return !string.IsNullOrEmpty(customerName) && !string.Equals(customerName, "none", StringComparison.OrdinalIgnoreCase) ? customerName : string.Empty;
    }

    private static string GetPluginFolderName(string customerName, string pluginName)
    {
        return !string.IsNullOrEmpty(customerName) ? $"Plugin_{pluginName}_LOG_{customerName}" : $"Plugin_{pluginName}_LOG";
    }
}
