namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// Represents database types supported by the system.
    /// Note: Values must match database enum table for proper database storage.
    /// </summary>
    public enum DataBaseType
    {
        /// <summary>
        /// Microsoft SQL Server with Windows Authentication
        /// </summary>
        MsSqlWindowsAuth = 1,
        /// <summary>
        /// Microsoft SQL Server with database authentication
        /// </summary>
        MsSqlDbAuth = 2,
        /// <summary>
        /// MySQL database
        /// </summary>
        MySql = 3,
        /// <summary>
        /// Firebird database
        /// </summary>
        Firebird = 4,
        /// <summary>
        /// MariaDB database
        /// </summary>
        MariaDb = 5,

        // Other parts' names for the same databases. Each switch over this enum (017's DalBase
        // and PersistenceConfigFactory, 040's DbServerCreator) names one member per value.
        MSSql2008 = MsSqlWindowsAuth,
        MsSql2005_32Express = MsSqlWindowsAuth,
        MsSql = MsSqlDbAuth,
        MSSql2012 = MsSqlDbAuth,
        SqlServer = MsSqlDbAuth,
        MySQL = MySql,
        mysql = MySql,
        FireBird = Firebird,
        MariaDB = MariaDb,
        MySql8 = MariaDb,
        MySqlReadOnly = MariaDb,
        MySqlWindowsAuth = MariaDb
    }
}
