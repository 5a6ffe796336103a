/*
 * A lookup entry pairing an integer Id with an optional Name.
 */
namespace BravaTia.Shared.Models;

public class LookupModel
{
    public int Id { get; set; }

    public string? Name { get; set; }
}
