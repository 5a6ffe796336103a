/*
 * Wraps MySqlConnector's builder behind the shared interface. PoolSize converts between int and
 * the builder's unsigned Maximum Pool Size.
 */
using MySqlConnector;
using BravaTia.ExtPlatformService.Models.Enum;

namespace BravaTia.ExtPlatformService.Common.Helpers.Db;

internal class JalderenMySqlConnectionStringBuilder : IJalderenDbConnectionStringBuilder
{
	private readonly MySqlConnectionStringBuilder _builder;

	/// <inheritdoc />
	public string ConnectionString { get => _builder.ConnectionString; set => _builder.ConnectionString = value; }
	/// <inheritdoc />
	public string DescriptiveConnectionString => $"Server={_builder.Server},Port={_builder.Port},Database={_builder.Database}";
	/// <inheritdoc />
	public string Password { get => _builder.Password; set => _builder.Password = value; }
	/// <inheritdoc />
	public string Database { get => _builder.Database; set => _builder.Database = value; }
	/// <inheritdoc />
	public int PoolSize { get => (int)_builder.MaximumPoolSize; set => _builder.MaximumPoolSize = (uint)value; }
	
	public JalderenMySqlConnectionStringBuilder(string connectionString)
	{
		_builder = new MySqlConnectionStringBuilder(connectionString);
	}

	public JalderenMySqlConnectionStringBuilder(ConnectionProperties connectionProperties)
	{
		_builder = new MySqlConnectionStringBuilder
		{
			Server = connectionProperties.Server,
			Database = connectionProperties.Database,
			UserID = connectionProperties.UserId ?? "",
			Password = connectionProperties.Password,
			Port = (uint?)connectionProperties.Port ?? 3306,
			MinimumPoolSize = (uint)connectionProperties.MinPoolSize,
			MaximumPoolSize = (uint)connectionProperties.MaxPoolSize,
			ConnectionLifeTime = (uint)connectionProperties.ConnectionLifetime,
			DefaultCommandTimeout = 120
		};
	}

	/// <inheritdoc />
	public (string, string, string, string, string, string, bool, int) GetDbSettings()
	{
		string server = _builder.Server;
		string database = _builder.Database;
		string port = _builder.Port.ToString();
		string user = _builder.UserID;
		string password = ConnectionStringHelper.Decrypt(_builder.Password);
		bool isWindowsAuth = false;

		// The type label is always MySql, including for builders that the factory created for
		// MariaDb.
		return (DatabaseTypes.MySql.ToString(), server, database, port, user, password, isWindowsAuth, PoolSize);
	}
}
