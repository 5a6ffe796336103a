/*
 * Login credentials; ToString prints the user name but always shows the password as ***.
 */
namespace BravaTia.Ldap.Models.Request
{
    public class AuthRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public override string ToString()
        {
            return $"UserName={UserName}, Password=***";
        }
    }
}
