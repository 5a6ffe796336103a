namespace BravaTia.ExtPlatformService.Models.Enum
{
    /// <summary>
    /// MsSql is SQL Server with a SQL login, Mssql SQL Server with Windows authentication.
    /// </summary>
    public enum DatabaseTypes
    {
        MsSql,
        Mssql,
        MySql,
        MariaDb,
        Sqlite
    }
}
