using FluentValidation;

namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

/// <summary>
/// A scanned server must name itself and its plug-in, and list its features.
/// </summary>
public class ServerValidator : AbstractValidator<Server>
{
    public ServerValidator()
    {
        RuleFor(x => x.Name).NotEmpty();
        RuleFor(x => x.PluginName).NotEmpty();
        RuleFor(x => x.Features).NotNull();
    }
}
