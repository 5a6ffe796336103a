/*
 * Carries validation failures as a list of message strings.
 */
namespace BravaTia.Shared.Models;

public class ValidationErrorResponse
{
    public List<string> ErrorMessages { get; set; }
}
