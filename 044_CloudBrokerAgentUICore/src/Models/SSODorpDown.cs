/*
 * Holds tuple options that default to an empty array, so a fresh instance enumerates without a
 * null check.
 */
namespace CloudBrokerAgentUI.Core.Models;

public class SSODorpDown
{
    public IEnumerable<Tuple<string, string>> Options { get; set; } = Array.Empty<Tuple<string, string>>();
}
