/*
 * Follows one SaaS customer through its life in the service: the token check, database creation
 * once the portal lists the account, scheduling of its jobs, and the database dropped on an
 * account-deleted event. host.Customer names both the cloud account and the MariaDB schema, so the
 * steps must run in the order written.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using BravaTia.Cloud.RestApi.Models.CRM;
using BravaTia.Ldap.Service.Workers;
using BravaTia.Microservices.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace Ldap.Tests.Service;

[Collection(SaasCollection.Name)]
public class SaasModeTests(SaasServiceHost host)
{
    /// <summary>
    /// SaaS mode: the saas scheme takes the Service's token; CreateResourcesJob creates the database
    /// of a cloud account that uses the Service and tells the cloud portal; SassJobSchedulerConfigurationJob
    /// schedules that customer's jobs; the account-deleted event, as its consumer hands it on, drops
    /// the database.
    /// </summary>
    [Fact]
    public async Task CloudJobs()
    {
        Assert.Equal(HttpStatusCode.OK, (await host.Client.GetAsync("api/check/auth")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.Anonymous.GetAsync("api/check/auth")).StatusCode);

        var portal = new HttpClient { BaseAddress = new Uri(host.ServerUrl) };
        await portal.PostAsJsonAsync("stand-in/ldap/cloudAccounts", new[] { new { accountId = host.Customer, dssUsed = true, hasDssDb = false } });
        // Polled, because the creation job runs on its own schedule and only afterwards reports
        // hasDssDb true back to the portal's account list.
        Assert.True(await ServiceHost.Eventually(async () =>
            (await portal.GetFromJsonAsync<JsonArray>("stand-in/ldap/cloudAccounts")).Any(a => (string)a["accountId"] == host.Customer && (bool)a["hasDssDb"])));
        Assert.True(await DatabaseExists());

        await ScanResultTests.Run("SassJobSchedulerConfigurationJob", "LdapServiceCloudScheduler");
        var customerJob = new JobKey("ScanResultJob", JobKeys.GetGroupName(host.Customer));
        // Lookup finds the running Quartz scheduler by name; the customer's ScanResultJob sits in
        // the group JobKeys.GetGroupName builds from the customer.
        Assert.True(await ServiceHost.Eventually(() => SchedulerRepository.Instance.Lookup("LdapServiceCloudScheduler").CheckExists(customerJob)));

        using (var scope = host.Services.CreateScope())
        {
            var processor = scope.ServiceProvider.GetServices<IRequestProcessorWorker>().OfType<AccountStatusChangedRequestProcessor>().Single();
            var deleted = new CrmEventProcessResult { AccountId = host.Customer, EventType = CrmEventType.AccountStatusChanged, Status = AccountStatus.Deleted, Result = CrmEvenProcessResult.Success };
            // Hands the serialized event straight to the processor, as the consumer would, so no
            // broker is involved; the check after it does not poll.
            await processor.ProcessRequestAsync("account-events-status", JsonSerializer.SerializeToUtf8Bytes(deleted));
        }
        Assert.False(await DatabaseExists());
    }

    private async Task<bool> DatabaseExists()
    {
        // Connecting without a database lets the count work whether or not the schema exists;
        // exactly one matching row means it does.
        await using var connection = new MySqlConnection("Server=127.0.0.1;User ID=bravatia;Password=bravatia;SslMode=None");
        await connection.OpenAsync();
        var query = new MySqlCommand("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @name", connection);
        query.Parameters.AddWithValue("@name", "ldap_db_" + host.Customer);
        return Convert.ToInt32(await query.ExecuteScalarAsync()) == 1;
    }
}
