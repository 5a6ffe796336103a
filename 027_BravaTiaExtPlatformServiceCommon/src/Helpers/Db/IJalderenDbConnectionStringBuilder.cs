using System;

namespace BravaTia.ExtPlatformService.Common.Helpers.Db;

/// <summary>
/// One wrapper per engine, so that callers can read or change the password, database and pool size
/// without knowing the provider.
/// </summary>
internal interface IJalderenDbConnectionStringBuilder
{
	/// <summary>
	/// String used to get data access layer connection to database.
	/// </summary>
	string ConnectionString { get; set; }

	/// <summary>
	/// A string without a password.
	/// </summary>
	string DescriptiveConnectionString { get; }

	/// <summary>
	/// DB user password.
	/// </summary>
	string Password { get; set; }
	
	/// <summary>
	/// DB: initial catalog (MS SQL/MySql)/SQLite file path.
	/// </summary>
	string Database { get; set; }
	
	/// <summary>
	/// Connection Pool size (default = 100).
	/// </summary>
	int PoolSize { get; set; }

	/// <summary>
	/// Tuple with db connection info.
	/// &#60;DataBaseType, Server, DbName, Port, User name, password, IsWindowsAuthentication, Pool size&#62;
	/// </summary>
	/// <returns>Db settings tuple</returns>
	(string, string, string, string, string, string, bool, int) GetDbSettings();
}
