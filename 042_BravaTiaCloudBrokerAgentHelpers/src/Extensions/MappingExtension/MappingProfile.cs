/*
 * An AutoMapper profile that, when constructed, finds each exported non-abstract type implementing
 * a mapping interface. It creates an instance of each and calls its mapping method with this
 * profile, so the type adds its own maps. Each _mappingInformation entry pairs an interface with
 * the method name to call. Open generic interfaces match by definition, other interfaces by exact
 * type.
 */
using AutoMapper;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;

public class MappingProfile : Profile
{
    private readonly (Type InterfaceFrom, string InvokeMethod)[] _mappingInformation =
    [
        (typeof(IMapFrom<>), "MappingFrom"),
        (typeof(IMapTo<>), "MappingTo"),
        (typeof(IMap), "Mapping"),
    ];

    public MappingProfile(Assembly[] assemblies)
    {
        ApplyMappingsFromAssemblies(assemblies);
    }

    public MappingProfile(Assembly assembly)
    {
        ApplyMappingsFromAssembly(assembly);
    }

    private void ApplyMappingsFromAssembly(Assembly assembly)
    {
        foreach (var mappingInformation in _mappingInformation)
        {
            ApplyMappingsForType(assembly, mappingInformation);
        }
    }

    /// <summary>
    /// Loops by interface kind first and then by assembly, so all IMapFrom maps from every assembly
    /// are added before any IMapTo maps.
    /// </summary>
    private void ApplyMappingsFromAssemblies(Assembly[] assemblies)
    {
        foreach (var mappingInformation in _mappingInformation)
        {
            foreach (var assembly in assemblies)
            {
                ApplyMappingsForType(assembly, mappingInformation);
            }
        }
    }

    private static bool HasInterface(Type t, Type interfaceType)
    {
        return (t.IsGenericType && t.GetGenericTypeDefinition() == interfaceType) || t == interfaceType;
    }

    private void ApplyMappingsForType(Assembly assembly,
        (Type InterfaceFrom, string InvokeMethod) mappingInformation)
    {
        var types = assembly.GetExportedTypes()
            .Where(t => !t.IsAbstract && t.GetInterfaces().AsEnumerable()
                .Any(i => HasInterface(i, mappingInformation.InterfaceFrom)))
            .ToList();

        var argumentTypes = new[] { typeof(Profile) };
        foreach (var type in types)
        {
            // Needs a public parameterless constructor; otherwise this throws and the profile
            // fails to build.
            var instance = Activator.CreateInstance(type);

            // A public class method with this name is called once. Default interface methods are
            // not found here, so they go through the per-interface branch. That branch calls the
            // method once for each matching interface, so IMapFrom<A> and IMapFrom<B> both run.
            var methodInfo = type.GetMethod(mappingInformation.InvokeMethod);

            if (methodInfo != null)
            {
                methodInfo.Invoke(instance, [this]);
            }
            else
            {
                var interfaces = type.GetInterfaces()
                    .Where(i => HasInterface(i, mappingInformation.InterfaceFrom)).ToList();
                if (interfaces.Count > 0)
                {
                    foreach (var @interface in interfaces.Select(@interface =>
                                 @interface.GetMethod(mappingInformation.InvokeMethod, argumentTypes)))
                    {
                        @interface?.Invoke(instance, [this]);
                    }
                }
            }
        }
    }
}
