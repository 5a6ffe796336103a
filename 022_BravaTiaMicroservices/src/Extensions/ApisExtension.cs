/*
 * Registers controllers with ValidateModelStateAttribute as a global filter and FluentValidation
 * set up by the caller's action.
 */
using FluentValidation;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using BravaTia.Microservices.Attributes;

namespace BravaTia.Microservices.Extensions;

public static class ApisExtension
{
    public static void AddFluentValidationBaseResponse(this IServiceCollection services,
        Action<FluentValidationMvcConfiguration> action)
    {
        services.AddControllers(options =>
                {
                    options.Filters.Add(typeof(ValidateModelStateAttribute)); // register globally
                })
            .AddFluentValidation(action);
        // This turns off the automatic 400 that [ApiController] returns for an invalid model
        // state.
        services.Configure<ApiBehaviorOptions>(options => { options.SuppressModelStateInvalidFilter = true; });
    }
}
