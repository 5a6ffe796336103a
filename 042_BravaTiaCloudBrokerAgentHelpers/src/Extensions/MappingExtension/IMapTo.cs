/*
 * The default method maps the implementing object's runtime type to T.
 */
using AutoMapper;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

public interface IMapTo<T>
{
    void MappingTo(Profile profile)
        => profile.CreateMap(GetType(), typeof(T));
}
