/*
 * Registers MediatR with handlers scanned from every assembly already loaded in the current
 * AppDomain at call time.
 */
using Microsoft.Extensions.DependencyInjection;

namespace CloudBrokerAgentUI.Core.Configuration;

public static class Configuration
{
    public static IServiceCollection AddCoreMediatR(this IServiceCollection serviceCollection)
        => serviceCollection.AddMediatR(cfg => cfg.RegisterServicesFromAssemblies(AppDomain.CurrentDomain.GetAssemblies()));
}
