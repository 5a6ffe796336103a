/*
 * A project identified by an integer Id, with an optional Name.
 */
namespace BravaTia.Shared.Models;

public class Project
{
    public int Id { get; set; }

    public string? Name { get; set; }
}
