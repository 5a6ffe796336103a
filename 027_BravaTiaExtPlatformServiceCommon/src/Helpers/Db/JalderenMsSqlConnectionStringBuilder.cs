/*
 * Wraps SqlConnectionStringBuilder behind the shared builder interface, mapping Database to
 * Initial Catalog and PoolSize to Max Pool Size. ConnectionStringHelper can therefore change both
 * without knowing the provider.
 */
using BravaTia.ExtPlatformService.Models.Enum;
using System.Data.SqlClient;

namespace BravaTia.ExtPlatformService.Common.Helpers.Db;

internal class JalderenMsSqlConnectionStringBuilder : IJalderenDbConnectionStringBuilder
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
	
	public JalderenMsSqlConnectionStringBuilder(string connectionString)
	{
		_builder = new SqlConnectionStringBuilder(connectionString);
	}

	/// <summary>
	/// Builds the string from separate properties with SQL login credentials. The password is
	/// stored as given, and GetDbSettings later Base64-decodes whatever value is held here.
	/// </summary>
	public JalderenMsSqlConnectionStringBuilder(ConnectionProperties connectionProperties)
	{
		_builder = new SqlConnectionStringBuilder
		{
			DataSource = connectionProperties.Server,
			InitialCatalog = connectionProperties.Database,
			UserID = connectionProperties.UserId,
			Password = connectionProperties.Password,
			MinPoolSize = connectionProperties.MinPoolSize,
			MaxPoolSize = connectionProperties.MaxPoolSize,
			TrustServerCertificate = connectionProperties.TrustServerCertificate,
			Encrypt = connectionProperties.Encrypt
		};
	}
	
	/// <inheritdoc />
	public (string, string, string, string, string, string, bool, int) GetDbSettings()
	{
		string server = _builder.DataSource;
		string database = _builder.InitialCatalog;
		// For SQL Server a port is written inside Data Source, so the port slot stays empty.
		const string port = "";
		string user = _builder.UserID;
		// The stored password is Base64-decoded on the way out, and a value that is not valid
		// Base64 makes this throw FormatException.
		string password = ConnectionStringHelper.Decrypt(_builder.Password);
		bool isWindowsAuth = _builder.IntegratedSecurity;

		return (DatabaseTypes.MsSql.ToString(), server, database, port, user, password, isWindowsAuth, PoolSize);
	}
}
