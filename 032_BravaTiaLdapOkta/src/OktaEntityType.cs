namespace BravaTia.Ldap.Okta
{
    /// <summary>
    /// The entity a start-node path names: "users/..." or "groups/...".
    /// </summary>
    public enum OktaEntityType
    {
        User,
        Group
    }
}
