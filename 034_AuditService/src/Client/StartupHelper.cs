/*
 * Registers audit support: binds AuditSettings to the "Audit" section and adds KafkaAuditClient as
 * the single shared IAuditClient.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace AuditService.Client;

public static class StartupHelper
{
    public static void AddBravaTiaAudit(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<AuditSettings>(configuration.GetSection(AuditSettings.SectionName));
        services.AddSingleton<IAuditClient, KafkaAuditClient>();
    }
}
