/*
 * Defines an attached property that carries a TransferSide value down the element tree, with the
 * static Set and Get accessors that WPF expects for attached properties.
 */
using System.Windows;

namespace CloudBrokerAgentUI.Styles;

public static class TransferButtonAssist
{
    /// <summary>
    /// Defaults to Left, and Inherits lets child elements read a value set on an ancestor.
    /// </summary>
    public static readonly DependencyProperty TransferSideProperty =
        DependencyProperty.RegisterAttached(
            "TransferSide",
            typeof(TransferSide),
            typeof(TransferButtonAssist),
            new FrameworkPropertyMetadata(TransferSide.Left, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetTransferSide(DependencyObject element, TransferSide value)
    {
        element.SetValue(TransferSideProperty, value);
    }

    public static TransferSide GetTransferSide(DependencyObject element)
    {
        return (TransferSide)element.GetValue(TransferSideProperty);
    }
}
