/*
 * Validates a database config before it is saved. On a save action it also opens a real connection
 * to confirm that the chosen database already has tables. The rules run first. The probe then
 * picks connection and command types by DbType, builds that engine's table-listing SQL, and
 * replaces the rule result with one failure: code 400 if no table is found, code 503 if anything
 * throws. Firebird connection pools are cleared before the probe and again before returning.
 */
using FirebirdSql.Data.FirebirdClient;
using FluentValidation;
using FluentValidation.Results;
using MySqlConnector;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;
using System.Data.Common;
using System.Data.SqlClient;

namespace BravaTia.Ldap.Service.Validators.Config
{
    public class LdapServiceSaveDbConfigValidator : AbstractValidator<LdapServiceDbConfigDto>
    {
        public LdapServiceSaveDbConfigValidator()
        {
            RuleFor(x => x.DbName).NotEmpty().WithErrorCode("400").WithMessage("DbName required");
            // The server is optional only for Firebird, and user and password are optional only
            // for Windows-authenticated SQL Server. These checks, plus the MySQL/MariaDB port
            // check, run only once DbType is non-zero and defined.
            RuleFor(x => x.DbType).Cascade(CascadeMode.Stop).NotEmpty().WithErrorCode("400")
                .WithMessage("DbType required").Must(m => Enum.IsDefined(typeof(DataBaseType), m))
                .WithErrorCode("400")
                .WithMessage("Wrong DbType")
                .DependentRules(() =>
                {
                    When(w => w.DbType != DataBaseType.FireBird, () =>
                    {
                        RuleFor(x => x.DbServer).Must(x => !string.IsNullOrEmpty(x)).WithErrorCode("400").WithMessage("DbServer is required");
                    });
                    
                        When(w => w.DbType != DataBaseType.MsSqlWindowsAuth, () =>
                        {
                            RuleFor(x => x.DbUser).Must(x => !string.IsNullOrEmpty(x)).WithErrorCode("400").WithMessage("DbUser is required");
                        });
                
                    
                        When(w => w.DbType != DataBaseType.MsSqlWindowsAuth, () =>
                        {
                            RuleFor(x => x.DbPassword).Must(x => !string.IsNullOrEmpty(x)).WithErrorCode("400").WithMessage("DbPassword is required");
                        });
                    When(w => w.DbType == DataBaseType.MySql || w.DbType == DataBaseType.MariaDb, () =>
                    {
                        RuleFor(x => x.DbPort).GreaterThanOrEqualTo(0).WithErrorCode("400").WithMessage("Wrong DbPort");
                    });
                 });
        }

        protected override bool PreValidate(ValidationContext<LdapServiceDbConfigDto> context, ValidationResult result)
        {
            // A null model gets a single failure with an empty property name and code 400, and
            // returning false stops every rule from running.
            if (context.InstanceToValidate == null)
            {
                result.Errors.Add(new ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = "400" });
                return false;
            }

            return true;
        }
        public bool IsDtoValid(LdapServiceDbConfigDto config, bool isSaveConfigAction, out ValidationResult validationResult)
        {
            validationResult = Validate(config);
            // Without isSaveConfigAction the method is a plain rule check and never touches a
            // database.
            if (validationResult.IsValid & isSaveConfigAction)
            {
                FbConnection.ClearAllPools();

                // Any exception from the probe, such as a failed Open or query, lands in the catch
                // below as a single 503 failure.
                try
                {
                    // Every DbType other than Firebird, MySQL and MariaDB, including both SQL
                    // Server variants, falls to SqlConnection, and .Result blocks until the probe
                    // finishes.
                    bool hasData = config.DbType switch
                    {
                        DataBaseType.FireBird => HasDatabaseTables<FbConnection, FbCommand>(config).Result,
                        DataBaseType.MySql => HasDatabaseTables<MySqlConnection, MySqlCommand>(config).Result,
                        DataBaseType.MariaDb => HasDatabaseTables<MySqlConnection, MySqlCommand>(config).Result,
                        _ => HasDatabaseTables<SqlConnection, SqlCommand>(config).Result
                    };
                    if (!hasData)
                    {
                        // Db is empty
                        ValidationFailure validationFailure = new ValidationFailure("dbName", "Selected Database is empty. Please perform the DbUpgrade process on this Database before selecting it.")
                        { ErrorCode = "400" };
                        validationResult = new ValidationResult(new List<ValidationFailure>() { validationFailure });
                    }
                }
                catch (Exception)
                {
                    // DB connection failed
                    ValidationFailure validationFailure = new ValidationFailure("dbName", "Cannot connect to the Database.")
                    { ErrorCode = "503" };
                    validationResult = new ValidationResult(new List<ValidationFailure>() { validationFailure });
                }
            }
            FbConnection.ClearAllPools();
            return validationResult.IsValid;
        }
        private async Task<bool> HasDatabaseTables<T1, T2>(LdapServiceDbConfigDto config) where T1 : DbConnection where T2 : DbCommand
        {
          string sql = SelectTablesSqlCommand(config);
          List<string> tableNames = [];
          // Split keeps only the text before ";FoundRows=true", so
          // "Server=x;FoundRows=true;Port=3306" becomes "Server=x", and a string without that text
          // is kept whole.
          string fullDbConfig = Utils.GetConnectionString(null, config.CreateConfigFromDto(), "");
          fullDbConfig = fullDbConfig.Split(";FoundRows=true")[0];
          // T1 must have a constructor taking the connection string and T2 one taking (sql,
          // connection); the await using declarations dispose both on return.
          await using T1 dbConnection = (T1)Activator.CreateInstance(typeof(T1), fullDbConfig);
          dbConnection.Open();
          await using T2 dbCommand = (T2)Activator.CreateInstance(typeof(T2), sql, dbConnection);
          // Only the MySQL and MariaDB queries contain @dbName, so other engines get no parameter,
          // and a null DbName is sent as DBNull.
          if (config.DbType == DataBaseType.MySql || config.DbType == DataBaseType.MariaDb)
          {
            DbParameter dbNameParameter = dbCommand.CreateParameter();
            dbNameParameter.ParameterName = "@dbName";
            dbNameParameter.Value = (object?)config.DbName ?? DBNull.Value;
            dbCommand.Parameters.Add(dbNameParameter);
          }
          await using var reader = dbCommand.ExecuteReader();
          while (reader.Read())
          {
            tableNames.Add(reader[0].ToString());
          }

          return tableNames.Any();
        }

        private string SelectTablesSqlCommand(LdapServiceDbConfigDto config)
        {
            // The SQL Server query names the database inline, so closing brackets are doubled for
            // quoting: "a]b" gives [a]]b].sys.tables.
            return config.DbType switch
            {
                DataBaseType.FireBird => "SELECT a.RDB$RELATION_NAME FROM RDB$RELATIONS a WHERE RDB$SYSTEM_FLAG = 0 AND RDB$RELATION_TYPE = 0;",
                DataBaseType.MySql => "SELECT table_name FROM information_schema.tables WHERE table_schema = @dbName;",
                DataBaseType.MariaDb => "SELECT table_name FROM information_schema.tables WHERE table_schema = @dbName;",
                _ => "SELECT * FROM [" + config.DbName?.Replace("]", "]]") + "].sys.tables;",
            };
        }
    }
}
