/*
 * Migration status codes from 0 to 7. InProcess shares the value 1 with Required, so the two
 * cannot be told apart.
 */
namespace BravaTia.Ldap.Models.Enum
{
    public enum JalderenMigrationStatusType
    {
        NotChecked = 0,
        Required = 1,
        NotRequired = 2,
        NotCompleted = 3,
        Completed = 4,
        Stopped = 5,
        Finished = 6,
        Ignored = 7,
        InProcess = Required
    }
}
