/*
 * Defines an immutable text and value pair with value equality from the positional record.
 */
namespace CloudBrokerAgentUI.Core.Models;

public record SSODataType(string Text, string Value);
