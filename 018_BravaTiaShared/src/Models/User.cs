/*
 * An immutable name and id pair held in public readonly fields.
 */
namespace BravaTia.Shared.Models;

public class User
{
    public readonly string Name;
    public readonly int Id;

    public User(string name, int id)
    {
        Name = name;
        Id = id;
    }
}
