/*
 * Parses a stored connection string with the builder for the database type, can turn the stored
 * password back into plain text, and can point the string at a customer database with its own pool
 * size. Any exception in these steps is logged and yields null instead of being thrown.
 */
using BravaTia.ExtPlatformService.Common.Helpers.Db;
using BravaTia.ExtPlatformService.Models.Enum;
using Serilog;
using System;
using System.Text;

namespace BravaTia.ExtPlatformService.Common.Helpers;

public class ConnectionStringHelper
{
	public static string GetConnectionString(string sourceConnectionString, DatabaseTypes databaseType, bool requireDecryptPass, ILogger logger = null, string customerDbName = null, int customerDbPoolSize = 100)
	{
		logger?.Debug($"Database: {databaseType}.");
		IJalderenDbConnectionStringBuilder connectionStringBuilder = null;
		try
		{
			connectionStringBuilder = ConnectionStringBuilderFactory.Create(databaseType, sourceConnectionString);

			if (requireDecryptPass)
			{
				DecryptPassword(connectionStringBuilder);
			}

			if (customerDbName != null)
			{
				SetCustomerDb(connectionStringBuilder, customerDbName, customerDbPoolSize);
			}
		}
		catch (Exception ex)
		{
			logger?.Error(ex, "Connection string is in bad format.");
			connectionStringBuilder = null;
		}

		// The result is also null when the factory has no builder for the type. With a null
		// builder and decryption requested, reading the password throws and ends up in the catch
		// above.
		return connectionStringBuilder?.ConnectionString;
	}
		

	/// <summary>
	/// Base64-decodes to UTF-8 text, so "YWJj" gives "abc". Input that is not valid Base64 throws
	/// FormatException.
	/// </summary>
	internal static string Decrypt(string encryptedPass) => Encoding.UTF8.GetString(Convert.FromBase64String(encryptedPass));

	private static void DecryptPassword(IJalderenDbConnectionStringBuilder builder)
	{
		if (builder.Password != null && !string.IsNullOrEmpty(builder.Password))
		{
			builder.Password = Decrypt(builder.Password);
		}
	}

	private static void SetCustomerDb(IJalderenDbConnectionStringBuilder builder, string customerDbName, int poolSize)
	{
		// A blank or whitespace name leaves both the database and the pool size unchanged.
		if (!string.IsNullOrWhiteSpace(customerDbName))
		{
			builder.Database = customerDbName;
			builder.PoolSize = poolSize;
		}
	}
}
