/*
 * Splits a multi-statement SQL text into separate statements and runs them one by one on the given
 * connection. BreakIntoStatements walks the text once, character by character. It tracks whether
 * it is inside a quote, skips comments, honours DELIMITER lines, and returns the full list before
 * Execute sends anything. Execute then runs each statement as a non-query and counts the
 * successes. It raises StatementExecuted after each success, or Error on a failure, where the
 * handler's Ignore decides between skipping and rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySqlConnector;

namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
    /// <summary>
    /// Runs a script of several statements over a MySqlConnector connection: the text is split on
    /// Delimiter (quoted text and comments are respected, a "DELIMITER x" line changes it) and each
    /// statement runs as its own command.
    /// </summary>
    public class MySqlScript
    {
        public MySqlScript(MySqlConnection connection, string query)
        {
            Connection = connection;
            Query = query;
        }

        public MySqlConnection Connection { get; set; }
        public string Query { get; set; }
        /// <summary>
        /// This is only the starting delimiter; a DELIMITER line in the script changes a local
        /// copy, so this property keeps its value after Execute.
        /// </summary>
        public string Delimiter { get; set; } = ";";

        public event MySqlStatementExecutedEventHandler StatementExecuted;

        /// <summary>
        /// Raised when a statement fails; with Ignore set the script goes on, otherwise the error is
        /// rethrown.
        /// </summary>
        public event MySqlScriptErrorEventHandler Error;

        /// <summary>
        /// Returns the number of statements executed.
        /// </summary>
        public int Execute()
        {
            var count = 0;
            // The whole text is parsed before the first command runs; statements already executed
            // stay executed when a later one fails and the error is rethrown.
            foreach (var statement in BreakIntoStatements())
            {
                try
                {
                    using var cmd = new MySqlCommand(statement.text, Connection);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    var args = new MySqlScriptErrorEventArgs(ex) { Statement = statement };
                    Error?.Invoke(this, args);
                    if (!args.Ignore)
                        throw;
                    // An ignored failure is not counted and raises no StatementExecuted.
                    continue;
                }

                count++;
                StatementExecuted?.Invoke(this, new MySqlScriptEventArgs { Statement = statement });
            }

            return count;
        }

        private List<ScriptStatement> BreakIntoStatements()
        {
            var text = Query ?? string.Empty;
            var delimiter = Delimiter;
            var statements = new List<ScriptStatement>();
            var sb = new StringBuilder();
            var start = 0;
            var quote = '\0';

            void Flush()
            {
                var stmt = sb.ToString().Trim();
                if (stmt.Length > 0)
                    statements.Add(new ScriptStatement { text = stmt, position = start, line = text.Take(start).Count(ch => ch == '\n') + 1 });
                sb.Clear();
            }

            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                var next = i + 1 < text.Length ? text[i + 1] : '\0';

                if (quote != '\0')
                {
                    sb.Append(c);
                    // Inside ' or " a backslash copies the next character too, so an escaped quote
                    // does not end the string; backticks take no escapes. A doubled quote closes
                    // and reopens the string, which gives the same result.
                    if (c == '\\' && quote != '`' && next != '\0')
                        sb.Append(text[++i]);
                    else if (c == quote)
                        quote = '\0';
                }
                else if (sb.Length == 0 && char.IsWhiteSpace(c))
                {
                }
                else if (sb.Length == 0 && string.Compare(text, i, "DELIMITER ", 0, 10, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A DELIMITER line counts only at the start of a statement. Everything after
                    // the keyword up to the newline, trimmed, becomes the delimiter, and i lands
                    // on the newline so the loop steps past it.
                    var end = text.IndexOf('\n', i);
                    if (end < 0) end = text.Length;
                    delimiter = text.Substring(i + 10, end - i - 10).Trim();
                    i = end;
                }
                else if (c == '#' || (c == '-' && next == '-' && (i + 2 >= text.Length || char.IsWhiteSpace(text[i + 2]))))
                {
                    // A '#' or '-- ' comment (the dashes followed by whitespace or end of text)
                    // runs to the newline; i stops just before it so the newline is handled like
                    // any other character.
                    var end = text.IndexOf('\n', i);
                    i = end < 0 ? text.Length : end - 1;
                }
                else if (c == '/' && next == '*')
                {
                    var end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    // A block comment becomes one space inside a statement so the words around it
                    // stay apart; i lands on the closing '/', or ends the loop if there is none.
                    if (sb.Length > 0) sb.Append(' ');
                    i = end < 0 ? text.Length : end + 1;
                }
                else if (string.CompareOrdinal(text, i, delimiter, 0, delimiter.Length) == 0)
                {
                    Flush();
                    // Skips the rest of the delimiter: with "$$" found at i = 10, i becomes 11 and
                    // the loop's increment moves to 12.
                    i += delimiter.Length - 1;
                }
                else
                {
                    // start marks the statement's first real character, because leading whitespace
                    // and comments never reach this branch.
                    if (sb.Length == 0)
                        start = i;
                    if (c == '\'' || c == '"' || c == '`')
                        quote = c;
                    sb.Append(c);
                }
            }

            // Keeps a last statement that has no closing delimiter.
            Flush();
            return statements;
        }
    }
}
