/*
 * Carries a single integer id, passed to the constructor, in Data.
 */
namespace BravaTia.Shared.Models;

public class CreateProjectResponse
{
    public int Data { get; set; }

    public CreateProjectResponse(int id)
    {
        Data = id;
    }
}
