/*
 * Exposes read-only tenant id, email and name values.
 */
using System.Diagnostics.CodeAnalysis;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces;

public interface IServiceRequestSettings
{
    string TenantId { get; }
    string Email { get; }
    string Name { get; }
}
