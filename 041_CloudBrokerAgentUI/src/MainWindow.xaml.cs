/*
 * Holds the main window plus two helpers: a walk up the visual tree from the element under the
 * mouse to the nearest element of a given type, and an attached ButtonDock property, defaulting to
 * Dock.Left, that XAML can set on any element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CloudBrokerAgentUI;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}

internal static class VisualTreeUtil
{
    private static T? FindVisualParent<T>(UIElement? element) where T : UIElement
    {
        var current = element;
        while (current != null)
        {
            // The start element itself is returned if it already matches; the walk ends with null
            // at the root or at a parent that is not a UIElement.
            if (current is T target)
                return target;
            current = VisualTreeHelper.GetParent(current) as UIElement;
        }

        return null;
    }

    internal static T? GetElementUnderMouse<T>() where T : UIElement
    {
        var element = Mouse.DirectlyOver as UIElement;
        return FindVisualParent<T>(element);
    }
}

public static class XamlDisplayEx
{
    public static readonly DependencyProperty ButtonDockProperty =
        DependencyProperty.RegisterAttached("ButtonDock", typeof(Dock), typeof(XamlDisplayEx),
            new PropertyMetadata(Dock.Left));

    public static void SetButtonDock(DependencyObject element, Dock value)
    {
        element.SetValue(ButtonDockProperty, value);
    }

    public static Dock GetButtonDock(DependencyObject element)
    {
        return (Dock)element.GetValue(ButtonDockProperty);
    }
}
