/*
 * Contract for types that register their own mappings on an AutoMapper Profile.
 */
using AutoMapper;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension
{
    public interface IMap
    {
        void Mapping(Profile profile);
    }
}
