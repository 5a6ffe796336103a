/*
 * Name/value configuration entry with a nullable numeric id.
 */
namespace BravaTia.Ldap.Models.Class
{
    public class ConfigSettings
    {
        public virtual int? Id { get; set; }
        public virtual string ConfigName { get; set; }
        public virtual string ConfigVal { get; set; }
    }
}
