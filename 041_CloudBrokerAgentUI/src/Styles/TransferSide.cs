/*
 * Enum with two values, Left and Right, identifying a side.
 */
namespace CloudBrokerAgentUI.Styles;

public enum TransferSide
{
    Left,
    Right,
}
