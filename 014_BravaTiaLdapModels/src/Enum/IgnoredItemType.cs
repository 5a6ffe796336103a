namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// What was ignored: entities or their relations.
    /// </summary>
    public enum IgnoredItemType
    {
        Entities = 1,
        Relations = 2,
        Entity = Entities,
        /// <summary>Relations are named by their sync entity path.</summary>
        Relation = Relations,
        Path = Relations
    }
}
