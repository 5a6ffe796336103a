/*
 * Maps a DatabaseTypes value to a connection string builder, either by parsing an existing string
 * or by assembling one from ConnectionProperties. An unmatched type yields null.
 */
using BravaTia.ExtPlatformService.Common.Helpers.Db;
using BravaTia.ExtPlatformService.Models.Enum;

namespace BravaTia.ExtPlatformService.Common.Helpers;

internal class ConnectionStringBuilderFactory
{
	public static IJalderenDbConnectionStringBuilder Create(DatabaseTypes databaseType, string connectionString) =>
		databaseType switch
		{
			DatabaseTypes.MsSql or DatabaseTypes.Mssql => new JalderenMsSqlConnectionStringBuilder(connectionString),
			DatabaseTypes.MySql or DatabaseTypes.MariaDb => new JalderenMySqlConnectionStringBuilder(connectionString),
			DatabaseTypes.Sqlite => new JalderenSqliteConnectionStringBuilder(connectionString),
			_ => null
		};

	/// <summary>
	/// Unlike the string overload, this one treats MsSql and Mssql differently. MsSql gets a SQL
	/// login builder, and Mssql gets the integrated-security builder, which copies no user or
	/// password. MariaDb shares the MySQL builder.
	/// </summary>
	public static IJalderenDbConnectionStringBuilder Create(DatabaseTypes databaseType, ConnectionProperties connectionProperties) =>
		databaseType switch
		{
			DatabaseTypes.MsSql    => new JalderenMsSqlConnectionStringBuilder(connectionProperties),
			DatabaseTypes.Mssql    => new JalderenWinAuthSqlConnectionStringBuilder(connectionProperties),
			DatabaseTypes.MySql or DatabaseTypes.MariaDb => new JalderenMySqlConnectionStringBuilder(connectionProperties),
			DatabaseTypes.Sqlite   => new JalderenSqliteConnectionStringBuilder(connectionProperties),
			_ => null
		};
}
