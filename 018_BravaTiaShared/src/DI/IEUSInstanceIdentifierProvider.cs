/*
 * Supplies one Guid used as the identifier of this instance.
 */
using System;

namespace BravaTia.Shared.DI;

public interface IEUSInstanceIdentifierProvider
{
    Guid GetInstanceIdentifier();
}
