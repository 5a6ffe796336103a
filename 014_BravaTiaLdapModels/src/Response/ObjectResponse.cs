/*
 * BaseResponse whose ResponseObject can hold a value of any type.
 */
namespace BravaTia.Ldap.Models.Response
{
    public class ObjectResponse : BaseResponse
    {
        public object ResponseObject { get; set; }
    }
}
