/*
 * Holds an error page's request ID, shown only when non-empty.
 */
namespace BravaTia.Ldap.Service;

public class ErrorViewModel
{
    public string RequestId { get; set; }

    public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
}
