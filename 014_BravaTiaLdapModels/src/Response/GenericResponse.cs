/*
 * ErrorResponse with optional string, bool and int slots for a single returned value.
 */
namespace BravaTia.Ldap.Models.Response
{
    public class GenericResponse : ErrorResponse
    {
        public string StringVal { get; set; }

        public bool? BoolVal { get; set; }

        public int? IntVal { get; set; }
    }
}
