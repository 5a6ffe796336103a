using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using BravaTia.CloudBrokerAgent.Helpers.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Exceptions;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler
{
    /// <summary>
    /// A plug-in's refusal (a wrong or missing verification code, a vendor that rejects the
    /// login, a credential request that cannot be done) answers 400 with its message.
    /// </summary>
    public static class VerificationCodeExceptionHandler
    {
        public static KeyValuePair<Type, Action<ExceptionContext>> Handle()
        {
            return new KeyValuePair<Type, Action<ExceptionContext>>(typeof(PluginException), context =>
            {
                context.Result = new BadRequestObjectResult(new BaseResponse(context.Exception.Message));
                context.ExceptionHandled = true;
            });
        }
    }
}
