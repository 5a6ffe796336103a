namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// What was ignored: entities or their relations.
    /// </summary>
    public enum IgnoredItemType
    {
        Entities = 1,
        Relations = 2
    }
}
