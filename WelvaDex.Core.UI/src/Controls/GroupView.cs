/*
 * Rebuilds the whole grid from scratch whenever ItemsSource, ItemTemplate or the contents of an
 * observable source change; nothing is updated in place.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    /// <summary>
    /// Lays its items out as tiles, MaxColumns per row, each built from the ItemTemplate type with
    /// the item as its BindingContext.
    /// </summary>
    public class GroupView : Grid
    {
        /// <summary>
        /// The change callback moves the CollectionChanged subscription from the old collection to
        /// the new one, then rebuilds.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(GroupView), null,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as GroupView).OnItemsSourceChanged(oldValue as IEnumerable, newValue as IEnumerable));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public double Spacing
        {
            get => RowSpacing;
            // Sets the row and column spacing to the same value, so tiles are evenly spaced both
            // ways.
            set { RowSpacing = value; ColumnSpacing = value; }
        }

        /// <summary>
        /// TileHeight and MaxColumns are read only by Build, so changing them has no effect until
        /// the next rebuild.
        /// </summary>
        public double TileHeight { get; set; } = 200;

        public int MaxColumns { get; set; } = 2;

        private Type itemTemplate;
        public Type ItemTemplate
        {
            get => itemTemplate;
            // Setting the template rebuilds at once. The type needs a parameterless constructor
            // and must derive from View, because Build creates it through Activator and casts it.
            set { itemTemplate = value; Build(); }
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Unsubscribing here keeps a replaced collection from rebuilding this grid later.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            Build();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            // Everything is cleared first, so a null source or a null template leaves an empty
            // grid.
            Children.Clear();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;

            // MaxColumns star columns are added even when there are fewer items, so with
            // MaxColumns 2 a single item takes half the width.
            for (int column = 0; column < MaxColumns; column++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            int index = 0;
            foreach (var item in ItemsSource)
            {
                // A row is added at each multiple of MaxColumns. With MaxColumns 2, item 3 goes to
                // column 1 (3 % 2) and row 1 (3 / 2).
                if (index % MaxColumns == 0)
                    RowDefinitions.Add(new RowDefinition { Height = TileHeight });
                var tile = (View)Activator.CreateInstance(ItemTemplate);
                tile.BindingContext = item;
                Children.Add(tile, index % MaxColumns, index / MaxColumns);
                index++;
            }
        }
    }
}
