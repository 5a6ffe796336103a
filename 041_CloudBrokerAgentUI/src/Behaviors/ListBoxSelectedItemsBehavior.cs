/*
 * Keeps a ListBox's SelectedItems and a bound view-model IList holding the same items, in both
 * directions. Binding a collection forces multi-selection and moves the CollectionChanged handler
 * from the old collection to the new one. It then runs an initial two-way sync and subscribes to
 * SelectionChanged. UI changes are applied as deltas from the event's added and removed items,
 * while view-model changes trigger a full resync from the collection. A per-ListBox IsSyncing flag
 * stops each direction's writes from echoing back through the other direction's handler.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace CloudBrokerAgentUI.Behaviors
{
    /// <summary>
    /// Attaches a ListBox SelectedItems to a view-model collection (IList).
    /// Usage:
    /// <ListBox ItemsSource="{Binding Users}"
    ///          SelectionMode="Extended"
    ///          behaviors:ListBoxSelectedItemsBehavior.BindableSelectedItems="{Binding SelectedUsers}" />
    /// Where SelectedUsers is an IList (e.g. ObservableCollection<User>).
    /// </summary>
    public static class ListBoxSelectedItemsBehavior
    {
        /// <summary>
        /// The bound collection is edited in place. Binding a different instance runs
        /// OnBindableSelectedItemsChanged again, which moves the subscriptions and resyncs.
        /// </summary>
        public static readonly DependencyProperty BindableSelectedItemsProperty =
            DependencyProperty.RegisterAttached(
                "BindableSelectedItems",
                typeof(IList),
                typeof(ListBoxSelectedItemsBehavior),
                new PropertyMetadata(null, OnBindableSelectedItemsChanged));
        
        public static void SetBindableSelectedItems(DependencyObject element, IList value) => element.SetValue(BindableSelectedItemsProperty, value);
        public static IList GetBindableSelectedItems(DependencyObject element) => (IList)element.GetValue(BindableSelectedItemsProperty);

        // Track if sync is already happening to avoid re-entrancy
        private static readonly DependencyProperty IsSyncingProperty =
            DependencyProperty.RegisterAttached("IsSyncing", typeof(bool), typeof(ListBoxSelectedItemsBehavior), new PropertyMetadata(false));
        
        /// <summary>
        /// The flag is stored on each ListBox, so a sync on one list box does not block another.
        /// </summary>
        private static void SetIsSyncing(DependencyObject d, bool value) => d.SetValue(IsSyncingProperty, value);
        private static bool GetIsSyncing(DependencyObject d) => (bool)d.GetValue(IsSyncingProperty);
        
        // Keep a handle so we can unsubscribe when the bound collection instance changes.
        private static readonly DependencyProperty VmCollectionHandlerProperty =
            DependencyProperty.RegisterAttached(
                "VmHandler",
                typeof(NotifyCollectionChangedEventHandler),
                typeof(ListBoxSelectedItemsBehavior),
                new PropertyMetadata(null));
        
        /// <summary>
        /// Stores the exact delegate that was added, because CollectionChanged -= needs that same
        /// instance to unsubscribe.
        /// </summary>
        private static void SetVmHandler(DependencyObject d, NotifyCollectionChangedEventHandler value) => d.SetValue(VmCollectionHandlerProperty, value);
        private static NotifyCollectionChangedEventHandler GetVmHandler(DependencyObject d) => (NotifyCollectionChangedEventHandler)d.GetValue(VmCollectionHandlerProperty);

        /// <summary>
        /// Runs for every new value, including the first binding and a change to null. Example:
        /// with collection {A} and B selected in the ListBox, the first pass selects A and
        /// deselects B, so the pass back to the collection finds nothing to change.
        /// </summary>
        private static void OnBindableSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ListBox listBox)
                return;

            // The ListBox must support multiple selection
            if (listBox.SelectionMode == SelectionMode.Single)
                listBox.SelectionMode = SelectionMode.Extended;

            // Unsubscribe from previous holder
            listBox.SelectionChanged -= ListBox_SelectionChanged;

            // If previously tracked a VM collection, unsubscribe from its changes
            var oldHandler = GetVmHandler(listBox);
            // The stored handler is removed only when the old value is observable.
            if (e.OldValue is INotifyCollectionChanged oldNotify && oldHandler != null)
            {
                oldNotify.CollectionChanged -= oldHandler;
                SetVmHandler(listBox, null);
            }

            // If the newly bound collection is observable, subscribe so we can sync when it changes
            if (e.NewValue is INotifyCollectionChanged newNotify)
            {
                // The closure captures this ListBox and the new collection. Any change, including
                // changes this class makes itself, asks for a full resync, which is skipped while
                // IsSyncing is set.
                NotifyCollectionChangedEventHandler handler = (_, __) => { SyncFromViewModel(listBox, e.NewValue as IList); };
                newNotify.CollectionChanged += handler;
                SetVmHandler(listBox, handler);
            }

            // initial sync from VM to ListBox
            SyncFromViewModel(listBox, e.NewValue as IList);
            // initial sync from Listbox to VM
            SyncToViewModel(listBox, e.NewValue as IList);

            // wire UI -> VM updates
            listBox.SelectionChanged += ListBox_SelectionChanged;
        }

        private static void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not ListBox listBox)
            {
                return;
            }

            // Nothing is copied while no collection is bound.
            var vmCollection = GetBindableSelectedItems(listBox);
            if (vmCollection == null)
            {
                return;
            }

            // IsSyncing is set while a sync writes to SelectedItems, so the selection events those
            // writes raise are not copied back.
            if (GetIsSyncing(listBox))
                return;

            try
            {
                SetIsSyncing(listBox, true);

                // keep the VM collection synced with the ListBox selection
                if (e.RemovedItems != null)
                {
                    // Removals are applied before additions. The Contains checks keep the
                    // collection free of duplicates and skip items it never held.
                    foreach (var item in e.RemovedItems)
                    {
                        if (vmCollection.Contains(item))
                        {
                            vmCollection.Remove(item);
                        }
                    }
                }

                if (e.AddedItems != null)
                {
                    foreach (var item in e.AddedItems)
                    {
                        if (!vmCollection.Contains(item))
                        {
                            vmCollection.Add(item);
                        }
                    }
                }
            }
            finally
            {
                SetIsSyncing(listBox, false);
            }
        }

        /// <summary>
        /// Makes the selection equal to source by adding each missing item and then removing
        /// selected items that source lacks. The removal candidates are copied to a list first
        /// because SelectedItems changes during removal. A null source leaves the selection as it
        /// is.
        /// </summary>
        private static void SyncFromViewModel(ListBox listBox, IList source)
        {
            if (source == null)
            {
                return;
            }

            if (GetIsSyncing(listBox))
                return;

            try
            {
                SetIsSyncing(listBox, true);

                // select items present in VM
                foreach (var item in source)
                {
                    if (!listBox.SelectedItems.Contains(item))
                    {
                        listBox.SelectedItems.Add(item);
                    }
                }

                // deselect items not in VM
                foreach (var sel in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(System.Linq.Enumerable.Cast<object>(listBox.SelectedItems), x => !source.Contains(x))))
                {
                    listBox.SelectedItems.Remove(sel);
                }
            }
            finally
            {
                SetIsSyncing(listBox, false);
            }
        }

        /// <summary>
        /// Makes target equal to the selection by removing items through a snapshot of target,
        /// since target is edited during that loop, and then appending selected items it lacks. An
        /// observable target still raises CollectionChanged, but its handler returns early because
        /// IsSyncing is set.
        /// </summary>
        private static void SyncToViewModel(ListBox listBox, IList target)
        {
            if (target == null)
                return;

            if (GetIsSyncing(listBox))
                return;

            try
            {
                SetIsSyncing(listBox, true);

                // remove items that aren't selected
                foreach (var item in System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<object>(target)))
                {
                    if (!listBox.SelectedItems.Contains(item))
                        target.Remove(item);
                }

                // add selected items that are missing
                foreach (var sel in listBox.SelectedItems)
                {
                    if (!target.Contains(sel))
                        target.Add(sel);
                }
            }
            finally
            {
                SetIsSyncing(listBox, false);
            }
        }
    }
}
