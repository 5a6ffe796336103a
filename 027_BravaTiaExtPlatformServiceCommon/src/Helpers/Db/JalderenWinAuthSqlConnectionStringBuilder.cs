/*
 * Builds SQL Server connection strings that use integrated Windows authentication instead of a
 * login. It uses the same Database and PoolSize mappings as the SQL login builder.
 */
using BravaTia.ExtPlatformService.Models.Enum;
using System.Data.SqlClient;

namespace BravaTia.ExtPlatformService.Common.Helpers.Db;

internal class JalderenWinAuthSqlConnectionStringBuilder : IJalderenDbConnectionStringBuilder
{
	private readonly SqlConnectionStringBuilder _builder;

	/// <inheritdoc />
	public string ConnectionString { get => _builder.ConnectionString; set => _builder.ConnectionString = value; }
	/// <inheritdoc />
	public string DescriptiveConnectionString => $"Data Source={_builder.DataSource}, Initial Catalog={_builder.InitialCatalog}";
	/// <inheritdoc />
	public string Password { get => _builder.Password; set => _builder.Password = value; }
	/// <inheritdoc />
	public string Database { get => _builder.InitialCatalog; set => _builder.InitialCatalog = value; }
	/// <inheritdoc />
	public int PoolSize { get => _builder.MaxPoolSize; set => _builder.MaxPoolSize = value; }
	
	public JalderenWinAuthSqlConnectionStringBuilder(string connectionString)
	{
		_builder = new SqlConnectionStringBuilder(connectionString);
	}

	/// <summary>
	/// IntegratedSecurity is forced on, and UserId, Password and MinPoolSize are not copied, so the
	/// resulting string carries no credentials.
	/// </summary>
	public JalderenWinAuthSqlConnectionStringBuilder(ConnectionProperties connectionProperties)
	{
		_builder = new SqlConnectionStringBuilder
		{
			DataSource = connectionProperties.Server,
			InitialCatalog = connectionProperties.Database,
			MaxPoolSize = connectionProperties.MaxPoolSize,
			IntegratedSecurity = true,
			TrustServerCertificate = connectionProperties.TrustServerCertificate,
			Encrypt = connectionProperties.Encrypt
		};
	}
	
	/// <inheritdoc />
	public (string, string, string, string, string, string, bool, int) GetDbSettings()
	{
		string server = _builder.DataSource;
		string database = _builder.InitialCatalog;
		// Port, user and password come back as null rather than empty strings. No password is
		// decoded because none is held.
		string username = null, password = null, port = null;
		bool isWindowsAuth = _builder.IntegratedSecurity;
		// The label is MsSql even though the factory picks this class for Mssql, so callers tell
		// the two apart by the authentication flag.
		return (DatabaseTypes.MsSql.ToString(), server, database, port, username, password, isWindowsAuth, PoolSize);
	}
}
