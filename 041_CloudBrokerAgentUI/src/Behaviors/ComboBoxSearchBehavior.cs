/*
 * Filters the items of a ComboBox by a typed search string or a host-supplied predicate, all
 * driven by attached properties. Setting EnableSearch to true wires load, unload, dropdown and
 * ItemsSource-change handlers, and each of them installs a filter on the collection view behind
 * the combo. The filter closure reads SearchText and FilterPredicate each time it runs, so
 * changing either of them only needs a view Refresh. Opening the dropdown refreshes the view and
 * focuses a TextBox named PART_SearchBox inside the popup, if the template provides one. Closing
 * the dropdown clears SearchText, so the next opening shows every item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace CloudBrokerAgentUI.Behaviors
{
    /// <summary>
    /// Adds a lightweight search/filter text box inside a ComboBox dropdown popup.
    /// Usage:
    /// <ComboBox ItemsSource="{Binding Plugins}"
    ///           behaviors:ComboBoxSearchBehavior.EnableSearch="True"
    ///           behaviors:ComboBoxSearchBehavior.Placeholder="Search plugins" />
    /// Optionally set FilterPredicate to customize item filtering.
    /// </summary>
    public static class ComboBoxSearchBehavior
    {
        /// <summary>
        /// Master switch. Its change callback subscribes or unsubscribes the handlers, and
        /// AttachOrRefreshView does nothing while it is false.
        /// </summary>
        public static readonly DependencyProperty EnableSearchProperty =
            DependencyProperty.RegisterAttached(
                "EnableSearch",
                typeof(bool),
                typeof(ComboBoxSearchBehavior),
                new PropertyMetadata(false, OnEnableSearchChanged));

        /// <summary>
        /// Exposed for a template to bind as its prompt text; the default is "Search".
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.RegisterAttached(
                "Placeholder",
                typeof(string),
                typeof(ComboBoxSearchBehavior),
                new PropertyMetadata("Search"));

        /// <summary>
        /// Text the search box is expected to bind to. Each change installs the filter again and
        /// refreshes the view.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.RegisterAttached(
                "SearchText",
                typeof(string),
                typeof(ComboBoxSearchBehavior),
                new PropertyMetadata(string.Empty, OnSearchTextChanged));

        /// <summary>
        /// When set, this replaces the built-in text match entirely, so SearchText no longer
        /// affects filtering.
        /// </summary>
        public static readonly DependencyProperty FilterPredicateProperty =
            DependencyProperty.RegisterAttached(
                "FilterPredicate",
                typeof(Predicate<object>),
                typeof(ComboBoxSearchBehavior),
                new PropertyMetadata(null, OnFilterPredicateChanged));

        public static void SetEnableSearch(DependencyObject element, bool value) => element.SetValue(EnableSearchProperty, value);
        public static bool GetEnableSearch(DependencyObject element) => (bool)element.GetValue(EnableSearchProperty);

        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);
        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);

        public static void SetSearchText(DependencyObject element, string value) => element.SetValue(SearchTextProperty, value);
        public static string GetSearchText(DependencyObject element) => (string)element.GetValue(SearchTextProperty);

        public static void SetFilterPredicate(DependencyObject element, Predicate<object> value) => element.SetValue(FilterPredicateProperty, value);
        public static Predicate<object> GetFilterPredicate(DependencyObject element) => (Predicate<object>)element.GetValue(FilterPredicateProperty);

        private static void OnEnableSearchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ComboBox combo)
                return;

            if ((bool)e.NewValue)
            {
                combo.Loaded += Combo_Loaded;
                combo.Unloaded += Combo_Unloaded;
                combo.DropDownOpened += Combo_DropDownOpened;
                combo.DropDownClosed += Combo_DropDownClosed;

                // When ItemsSource changes, (re)attach view filter.
                var dp = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox));
                // Removing the handler before adding it keeps at most one ItemsSource subscription
                // for this combo when this path runs again.
                dp?.RemoveValueChanged(combo, Combo_ItemsSourceChanged);
                dp?.AddValueChanged(combo, Combo_ItemsSourceChanged);

                // Attach now as well.
                AttachOrRefreshView(combo);
            }
            else
            {
                combo.Loaded -= Combo_Loaded;
                combo.Unloaded -= Combo_Unloaded;
                DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox))
                    ?.RemoveValueChanged(combo, Combo_ItemsSourceChanged);
                combo.DropDownOpened -= Combo_DropDownOpened;
                combo.DropDownClosed -= Combo_DropDownClosed;

                // Detach filter.
                var view = GetView(combo);
                // Setting Filter to null on the same default view that GetView returned when
                // attaching shows all items again.
                if (view != null)
                    view.Filter = null;
            }
        }

        /// <summary>
        /// Loaded can fire more than once, so the subscription that Unloaded removes is restored
        /// here and the filter is installed again.
        /// </summary>
        private static void Combo_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is not ComboBox combo)
                return;

            var dp = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox));
            dp?.RemoveValueChanged(combo, Combo_ItemsSourceChanged);
            dp?.AddValueChanged(combo, Combo_ItemsSourceChanged);
            AttachOrRefreshView(combo);
        }

        /// <summary>
        /// Only the ItemsSource subscription is dropped here. The event handlers stay attached
        /// until EnableSearch turns false.
        /// </summary>
        private static void Combo_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBox combo)
                DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ComboBox))
                    ?.RemoveValueChanged(combo, Combo_ItemsSourceChanged);
        }

        /// <summary>
        /// A new ItemsSource has its own default view, so the filter has to be installed on that
        /// view again.
        /// </summary>
        private static void Combo_ItemsSourceChanged(object sender, EventArgs e)
        {
            if (sender is ComboBox combo)
                AttachOrRefreshView(combo);
        }

        private static void Combo_DropDownOpened(object sender, EventArgs e)
        {
            if (sender is not ComboBox combo)
                return;

            // Refresh runs the filter again, so the list matches the current SearchText before it
            // is shown.
            Refresh(combo);

            // Try focus search box
            var popup = combo.Template?.FindName("Popup", combo) as Popup;
            // The popup content is a separate visual tree, so the search starts from popup.Child
            // instead of from the combo.
            if (popup?.Child is FrameworkElement child)
            {
                var searchBox = FindChild<TextBox>(child, "PART_SearchBox");
                searchBox?.Focus();
                searchBox?.SelectAll();
            }
        }

        private static void Combo_DropDownClosed(object sender, EventArgs e)
        {
            if (sender is not ComboBox combo)
                return;

            // Clear filter on close
            SetSearchText(combo, string.Empty);
            // If SearchText was already empty, setting it raises no change callback, so this
            // Refresh makes sure the view is still re-evaluated.
            Refresh(combo);
        }

        /// <summary>
        /// Depth-first search that checks each child before its descendants. It returns the first T
        /// whose Name matches, or any T when name is null or empty, and returns null when nothing
        /// matches.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null)
                return null;

            var childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T fe)
                {
                    if (string.IsNullOrEmpty(name) || fe.Name == name)
                        return fe;
                }

                var result = FindChild<T>(child, name);
                if (result != null)
                    return result;
            }
            return null;
        }

        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ComboBox combo)
                return;

            AttachOrRefreshView(combo);
            Refresh(combo);
        }

        private static void OnFilterPredicateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ComboBox combo)
                return;

            AttachOrRefreshView(combo);
            Refresh(combo);
        }

        private static void AttachOrRefreshView(ComboBox combo)
        {
            // Keeps the SearchText and FilterPredicate callbacks from installing a filter on a
            // combo that never enabled search.
            if (!GetEnableSearch(combo))
                return;

            var view = GetView(combo);
            if (view != null)
            {
                // The lambda reads the attached properties when it runs, so assigning it again
                // simply replaces the previous, equivalent filter.
                view.Filter = item => ApplyFilter(combo, item);
            }
        }

        /// <summary>
        /// When ItemsSource is set, its default view is shared by every control that shows the same
        /// collection through its default view, so the filter applies to those controls too.
        /// Otherwise the combo's own Items view is used.
        /// </summary>
        private static ICollectionView GetView(ComboBox combo)
        {
            if (combo.ItemsSource != null)
                return CollectionViewSource.GetDefaultView(combo.ItemsSource);

            return CollectionViewSource.GetDefaultView(combo.Items);
        }

        private static bool ApplyFilter(ComboBox combo, object item)
        {
            var predicate = GetFilterPredicate(combo);
            // Example: "  ab " trims to "ab", which matches the item text "Tab Plugin" because the
            // comparison below ignores case.
            var searchText = (GetSearchText(combo) ?? string.Empty).Trim();

            // If custom predicate is provided by host, prefer that.
            if (predicate != null)
                return predicate(item);

            // Empty or whitespace-only text shows every item.
            if (string.IsNullOrEmpty(searchText))
                return true;

            // Simple string-based filter.
            var itemText = item?.ToString() ?? string.Empty;
            if (item != null)
            {
                // A public instance property named PluginName, matched case-insensitively, takes
                // the place of ToString when it holds a non-empty string. A null item becomes
                // empty text and matches no non-empty search.
                var prop = item.GetType().GetProperty("PluginName", System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                if (prop?.GetValue(item) is string name && !string.IsNullOrEmpty(name))
                    itemText = name;
            }

            return itemText?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static void Refresh(ComboBox combo)
        {
            var view = GetView(combo);
            view?.Refresh();
        }
    }
}
