/*
 * AutoMapper profile that registers maps in both directions between BrokerHubReceiver and
 * BrokerHubReceiverDto, so either type can be produced from the other.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Profiles;

/// <summary>
/// AutoMapper profile
/// </summary>
[ExcludeFromCodeCoverage]
public class BrokerHubMappingProfile : Profile
{
    /// <summary>
    /// Create the maps
    /// </summary>
    public BrokerHubMappingProfile()
    {
        CreateMap<BrokerHubReceiver, BrokerHubReceiverDto>();
        CreateMap<BrokerHubReceiverDto, BrokerHubReceiver>();
    }
}
