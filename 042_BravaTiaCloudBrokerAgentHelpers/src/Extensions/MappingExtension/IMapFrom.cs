/*
 * The default method maps T to the implementing object's runtime type.
 */
using AutoMapper;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

public interface IMapFrom<T>
{
    void MappingFrom(Profile profile)
        => profile.CreateMap(typeof(T), GetType());
}
