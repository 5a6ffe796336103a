/*
 * Carries a scan's sync status, last update time and message. It implements IMapFrom<ScanStatus>,
 * which links it to the ScanStatus value object for mapping.
 */
using System;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

public record ScanStatusDto : IMapFrom<ScanStatus>
{
    public SyncStatus Status { get; set; }
    public DateTime LastUpdate { get; set; }
    public string Message { get; set; }
}
