using AutoMapper;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

namespace CloudBrokerAgentUI.Core.Models;

/// <summary>
/// Mapped from the ScanStatus entity of the domain namespace, not from the JSON model of the same
/// name in this namespace.
/// </summary>
public record ScanStatusDto : IMapFrom<BravaTia.CloudBrokerAgent.Domain.ValueObjects.ScanStatus>
{
    /// <summary>
    ///     Gets or Sets the <see cref="SyncStatus"/>.
    /// </summary>
    public SyncStatus Status { get; set; }

    /// <summary>
    ///     Gets or Sets The time that <see cref="ScanStatus"/> was updated.
    /// </summary>
    public DateTime LastUpdate { get; set; }

    /// <summary>
    ///     Gets or Sets Custom message describing the status.
    /// </summary>
    public string? Message { get; set; }
}
