/*
 * Request naming a user to create and whether it is a system account, with ToString producing
 * JSON.
 */
using Newtonsoft.Json;

namespace BravaTia.ApiModels.Users
{
    public class CreateBravaTiaAdminUserRequest
    {
        public string UserName { get; set; }
        public bool IsSystem { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
