/*
 * Wraps a list of UserDenialsModel entries under Activity.
 */
namespace BravaTia.Shared.Models;

public class UserDenialsResponse
{
    public List<UserDenialsModel> Activity { get; set; }
}
