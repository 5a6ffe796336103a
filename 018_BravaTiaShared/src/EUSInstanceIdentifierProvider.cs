/*
 * Supplies one random Guid per provider instance, created at construction and returned unchanged
 * by every later call.
 */
using BravaTia.Shared.DI;

namespace BravaTia.Shared;

public class EUSInstanceIdentifierProvider : IEUSInstanceIdentifierProvider
{
    private readonly Guid _instanceIdentifier = Guid.NewGuid();

    public Guid GetInstanceIdentifier() => _instanceIdentifier;
}
