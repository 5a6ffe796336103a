/*
 * Adds one MappingProfile to an AutoMapper configuration; the profile scans the given assemblies
 * for mapping interfaces and registers the maps they define.
 */
using AutoMapper;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

public static class MappingExtension
{
    public static void AddMappingProfileFromAssemblies(this IMapperConfigurationExpression config, Assembly[] assemblies)
    {
        config.AddProfile(new MappingProfile(assemblies));
    }

    public static void AddMappingProfileFromAssembly(this IMapperConfigurationExpression config, Assembly assembly)
    {
        config.AddProfile(new MappingProfile(assembly));
    }
}
