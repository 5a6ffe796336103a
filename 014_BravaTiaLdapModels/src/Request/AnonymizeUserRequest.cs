/*
 * Request carrying a user name, an optional JalderenObjectId and an AnonymizedValue string.
 */
namespace BravaTia.Ldap.Models.Request
{
    public class AnonymizeUserRequest
    {
        public int? JalderenObjectId { get; set; }
        public string UserName { get; set; }
        public string AnonymizedValue { get; set; }
    }
}
