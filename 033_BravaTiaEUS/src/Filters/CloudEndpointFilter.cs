/*
 * In cloud mode, removes from the generated Swagger document every operation whose controller or
 * action carries OnPremOnlyAttribute; otherwise the document is left as is. Apply picks the
 * matching controller actions from the API descriptions and turns each attribute route template
 * into a Swagger path key. It then drops the whole path when the path has a single operation, or
 * only the action's HTTP verbs when it has several. Any exception is logged rather than thrown, so
 * the document is still served, possibly only partly filtered.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Microsoft.OpenApi.Models;
using BravaTia.Shared;
using BravaTia.Shared.Config;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using Swashbuckle.AspNetCore.SwaggerGen;

#endregion

namespace BravaTia.EUS.Filters;

public class CloudEndpointFilter : IDocumentFilter
{
    private readonly IConfig _config;
    private readonly ILogger _logger;

    public CloudEndpointFilter(IConfig config, ILogger logger)
    {
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// Removes endpoints marked with the <see cref="OnPremOnlyAttribute"/> from the Swagger documentation when the system is running in cloud mode.
    /// </summary>
    /// <param name="swaggerDoc">The OpenApi document.</param>
    /// <param name="context">The filter context.</param>
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        if (!_config.IsCloudMode)
        {
            return;
        }

        try
        {
            // The attribute is checked on both the controller type and the action method, so
            // marking a controller hides every one of its actions.
            var controllerActions = context.ApiDescriptions
                                           .Select(a => a.ActionDescriptor as Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor)
                                           .Where(a => a.ControllerTypeInfo.CustomAttributes.Any(c => c.AttributeType == typeof(OnPremOnlyAttribute)) ||
                                                       a.MethodInfo.CustomAttributes.Any(c => c.AttributeType == typeof(OnPremOnlyAttribute)));

            foreach (var controllerAction in controllerActions)
            {
                // Convert the route template to the Swagger path by dropping the apiVersion route constraint
                var path = "/" + controllerAction.AttributeRouteInfo.Template.Replace(":apiVersion}", "}");
                // A template with no matching path key is skipped silently.
                if (swaggerDoc.Paths.TryGetValue(path, out var pathItem))
                {
                    // A single operation under this path is taken to be the marked action's, so
                    // the whole path entry goes.
                    if (pathItem.Operations.Count == 1)
                    {
                        swaggerDoc.Paths.Remove(path);
                    }
                    else
                    {
                        // The verbs come from the action's HttpMethodActionConstraint entries and
                        // are lowercased to compare with the OperationType names. The query is
                        // lazy and is evaluated again for each operation tested below.
                        var httpMethodsToHide = controllerAction.ActionConstraints.Select(a => a as Microsoft.AspNetCore.Mvc.ActionConstraints.HttpMethodActionConstraint)
                                                                .SelectMany(a => a.HttpMethods)
                                                                .Select(m => m.ToLowerInvariant());

                        // Remove the operations that are not allowed in cloud mode
                        if (pathItem.Operations.Count > 1)
                        {
                            // Example: a path with GET and DELETE where the marked action is
                            // DELETE keeps only GET. A new dictionary replaces the old one instead
                            // of removing entries during enumeration.
                            pathItem.Operations = pathItem.Operations
                                                          .Where(o => !httpMethodsToHide.Contains(o.Key.GetEnumValueName().ToLowerInvariant()))
                                                          .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                            // Remove the path and add the updated path item
                            swaggerDoc.Paths.Remove(path);
                            swaggerDoc.Paths.Add(path, pathItem);
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // An exception stops the loop, so the actions after the failing one keep their
            // operations; only the message is logged.
            _logger.Error(FunctionalPart.WebApi, "CloudEndpointFilter: Failed to remove unneeded endpoints from Swagger documentation. \n Error: " + e.Message);
        }
    }
}
