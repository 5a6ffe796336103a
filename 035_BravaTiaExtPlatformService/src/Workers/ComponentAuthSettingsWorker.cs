/*
 * Copies client-supplied authentication settings into the writable AuthConfig options and turns
 * any failure into an error response built by BaseWorker.
 */
using System;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Models.Configuration;

using BravaTia.ApiModels;
using BravaTia.ApiModels.Common.Response;

namespace BravaTia.ExtPlatformService.Workers
{
    public class ComponentAuthSettingsWorker : BaseWorker
    {
        private readonly IWritableOptions<AuthConfig> _config;
        public ComponentAuthSettingsWorker(IWritableOptions<AuthConfig> config)
        {
            _config = config;
        }
        
        public IApiResponse SaveComponentAuthSettings(Models.AuthSettings request)
        {
            try
            {
                _config.Update(x =>
                {
                    x.EnableSecurity = request.EnableSecurity;
                    x.Authority = request.Authority;
                    x.Audience = request.Audience;
                    x.ClientId = request.ClientId;
                    x.ClientSecret = request.ClientSecret;
                    // The request's ClientScope maps to AuthScope, which is the name
                    // BindAuthHttpClient reads.
                    x.AuthScope = request.ClientScope;
                });
                
                // A null result signals success, so callers have to test for null to tell success
                // from an error response.
                return null;
            }
            catch (Exception ex)
            {
                // Any exception thrown while updating the options is caught here, and the request
                // text is included in the logged message.
                return CreateErrorResponse(ex, $"SaveComponentAuthSettings error. request={request}",
                    "Internal server error saving request");
            }
        }
    }
}
