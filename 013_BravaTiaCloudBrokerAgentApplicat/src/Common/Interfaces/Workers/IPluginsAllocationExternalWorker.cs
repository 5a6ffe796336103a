/*
 * Handles a DeployLacRulesCommand for one plugin type and tenant, with ugsData passed as a string,
 * and returns a Command separate from the Command passed in.
 */
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface IPluginsAllocationExternalWorker
{
    Task<Command> ProcessDeployCommand(DeployLacRulesCommand deployLacRulesCommand, Command command,
        PluginType pluginType, string tenantId, string ugsData, CancellationToken cancellationToken);
}
