/*
 * Periodic Quartz job that sends a keep-alive message carrying this service's own HTTP address
 * through the messenger, but only when the API settings allow it. Each run works out both the
 * address and the send condition from the options.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Options;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.JalderenApi;
using BravaTia.ExtPlatformService.Models.Configuration;
using Quartz;

namespace BravaTia.ExtPlatformService.Jobs;

/// <summary>
/// Quartz does not start a second run of this job while one is still executing, so a slow send
/// cannot overlap the next interval.
/// </summary>
[DisallowConcurrentExecution]
public class KeepAliveJob : IJob
{
    private readonly IBravaTiaServerMessenger _messenger;
    private readonly IWritableOptions<KestrelConfig> _kestrelConfig;
    private readonly IWritableOptions<ExtPlatformServiceConfig> _appConfig;

    public KeepAliveJob(
        IBravaTiaServerMessenger messenger, 
        IWritableOptions<KestrelConfig> kestrelConfig,
        IWritableOptions<ExtPlatformServiceConfig> appConfig)
    {
        _messenger = messenger;
        _kestrelConfig = kestrelConfig;
        _appConfig = appConfig;
    }

    public async Task Execute(IJobExecutionContext context)
    {
        // Skipping still completes the task normally, so the scheduler treats the run as done and
        // fires again at the next interval.
        if (!AllowToSendMessage)
            return;
        var request = BravaTiaMessageHelper.BuildExternalPlatformKeepAliveMessage(ServiceUrl);
        await _messenger.SendMessage(request);
    }

    private string ServiceUrl =>
        GetKeepAliveUrl();

    private string GetKeepAliveUrl()
    {
        var httpUrl = _kestrelConfig?.Value?.Endpoints?.Http?.Url;
        httpUrl = string.IsNullOrEmpty(httpUrl) ? "http://" + Environment.MachineName + ":" + _appConfig.Value.DefaultHttpPort : httpUrl;
        
        //remove trailing slash 
        return httpUrl.TrimEnd('/');
    }

    private bool AllowToSendMessage
    {
        get
        {
            if (string.IsNullOrEmpty(_appConfig.Value.JalderenApiUrl))
                return false;
            // With ACL on, both user and password must be non-empty; with ACL off, neither is
            // checked.
            if (_appConfig.Value.JalderenApiUseAcl && (string.IsNullOrEmpty(_appConfig.Value.JalderenApiUser) || string.IsNullOrEmpty(_appConfig.Value.JalderenApiPassword)))
                return false;
            return true;
        }
    }
}
