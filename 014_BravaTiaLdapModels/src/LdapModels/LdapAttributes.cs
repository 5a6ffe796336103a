/*
 * Holds attribute-name constants shared by LDAP queries and result lookups. The Ad and EDirectory
 * classes group the membership names used by each directory kind and repeat some top-level values.
 */
namespace BravaTia.Ldap.Models.LdapModels
{
    public static class LdapAttributes
    {
        public const string ObjectClass = "ObjectClass";
        public const string Cn = "cn";
        public const string Ou = "ou";
        public const string Name = "name";
        public const string Sid = "objectSid";
        public const string MemberOf = "memberof";
        public const string EDirectoryGroupsAttributes = "groupMembership";
        public const string Dn = "distinguishedName";
        public const string ODataType = "ODataType";
        public const string Kind = "kind";
        /// <summary>
        /// Built from the constants above in the order cn, ou, name, ObjectClass, so renaming a
        /// constant changes this list too.
        /// </summary>
        public static readonly string[] PreviewProjection = { Cn, Ou, Name, ObjectClass };

        public static class Ad
        {
            public const string Sid = "objectSid";
            public const string MemberOf = "memberof";
            public const string PrimaryGroup = "primaryGroupID";
        }

        public static class EDirectory
        {
            public const string MemberOf = "groupMembership";
        }
    }
}
