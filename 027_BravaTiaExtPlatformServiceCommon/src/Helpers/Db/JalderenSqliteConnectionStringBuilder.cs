/*
 * Adapts SqliteConnectionStringBuilder to the shared interface, with Database standing for the
 * file path held in Data Source.
 */
using Microsoft.Data.Sqlite;
using BravaTia.ExtPlatformService.Models.Enum;

namespace BravaTia.ExtPlatformService.Common.Helpers.Db;

internal class JalderenSqliteConnectionStringBuilder : IJalderenDbConnectionStringBuilder
{
	private readonly SqliteConnectionStringBuilder _builder;

	/// <inheritdoc />
	public string ConnectionString { get => _builder.ConnectionString; set => _builder.ConnectionString = value; }
	/// <inheritdoc />
	public string DescriptiveConnectionString => "DataSource=" + _builder.DataSource;
	/// <inheritdoc />
	public string Password { get => _builder.Password; set => _builder.Password = value; }
	/// <inheritdoc />
	public string Database { get => _builder.DataSource; set => _builder.DataSource = value; }
	/// <inheritdoc />
	public int PoolSize { get; set; }
	
	public JalderenSqliteConnectionStringBuilder(string connectionString)
	{
		_builder = new SqliteConnectionStringBuilder(connectionString);
	}

	public JalderenSqliteConnectionStringBuilder(ConnectionProperties connectionProperties)
	{
		// Only Database is taken from the properties; server, credentials, port and pool settings
		// are not used.
		_builder = new SqliteConnectionStringBuilder
		{
			DataSource = connectionProperties.Database
		};
	}

	/// <inheritdoc />
	public (string, string, string, string, string, string, bool, int) GetDbSettings()
	{
		string server = "";
		string database = _builder.DataSource;
		string port = "";
		string user = "";
		// Unlike the SQL Server and MySQL builders, this one reports no password, so nothing is
		// Base64-decoded here.
		string password = "";
		bool isWindowsAuth = false;

		return (DatabaseTypes.Sqlite.ToString(), server, database, port, user, password, isWindowsAuth, PoolSize);
	}
}
