// Stand-in for Binwell.Controls.FastGrid (not served by the registry): a list view that makes one
// cell per item of its ItemsSource from the template the selector picks for the item's type, keeps
// the cells in step with the collection's changes (re-binding, that is recycling, the cells it
// already has), and runs its commands and scroll events. Nothing is drawn: the scroll offset is
// worked out from the cells' template heights and the row spacing. SelectItem, Refresh and
// ScrollTo play the user's tap, pull and swipe.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Binwell.Controls.FastGrid.FastGrid
{
    public sealed class ControlScrollEventArgs : EventArgs
    {
    }

    public sealed class FastGridDataTemplate
    {
        /// <summary>
        /// key is the name of the item type the template is for.
        /// </summary>
        public FastGridDataTemplate(string key, Type cellType, Size cellSize)
        {
            Key = key;
            CellType = cellType;
            CellSize = cellSize;
        }

        public string Key { get; }

        public Type CellType { get; }

        public Size CellSize { get; }

        internal FastGridCell CreateCell()
        {
            var cell = (FastGridCell)Activator.CreateInstance(CellType);
            cell.WidthRequest = CellSize.Width;
            cell.HeightRequest = CellSize.Height;
            return cell;
        }
    }

    public sealed class FastGridTemplateSelector
    {
        public FastGridTemplateSelector(params FastGridDataTemplate[] dataTemplates)
        {
            DataTemplates = dataTemplates.ToList();
        }

        public IReadOnlyList<FastGridDataTemplate> DataTemplates { get; }

        /// <summary>
        /// The template keyed by the item's type name, else the first one.
        /// </summary>
        public FastGridDataTemplate SelectTemplate(object item)
        {
            return DataTemplates.FirstOrDefault(x => x.Key == item?.GetType().Name) ?? DataTemplates.FirstOrDefault();
        }
    }

    public class FastGridView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(FastGridView), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemSelectedCommandProperty =
            BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(FastGridView));

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(FastGridView));

        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(FastGridView));

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing),
            typeof(bool), typeof(FastGridView), false, BindingMode.TwoWay);

        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };
        private readonly List<FastGridCell> _cells = new List<FastGridCell>();
        private FastGridTemplateSelector _itemTemplateSelector;

        public FastGridView()
        {
            Content = _layout;
            GetScrollPositionCommand = new Command(callback => ((Func<Point, object>)callback)(ScrollPosition));
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ICommand ItemSelectedCommand
        {
            get => (ICommand)GetValue(ItemSelectedCommandProperty);
            set => SetValue(ItemSelectedCommandProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public bool IsPullToRefreshEnabled { get; set; } = true;

        public double RowSpacing
        {
            get => _layout.Spacing;
            set => _layout.Spacing = value;
        }

        public FastGridTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector;
            set
            {
                _itemTemplateSelector = value;
                _cells.Clear();
                _layout.Children.Clear();
                SyncCells();
            }
        }

        /// <summary>
        /// Executed with a Func&lt;Point, object&gt;, which it calls back with the scroll offset.
        /// </summary>
        public ICommand GetScrollPositionCommand { get; }

        public event EventHandler<ControlScrollEventArgs> OnScrollEvent;

        public event EventHandler<ControlScrollEventArgs> OnStopScrollEvent;

        /// <summary>
        /// One cell per item, in the items' order.
        /// </summary>
        public IReadOnlyList<FastGridCell> Cells => _cells;

        public Point ScrollPosition { get; private set; }

        /// <summary>
        /// The item that ScrollToItem last scrolled to.
        /// </summary>
        public object ScrolledToItem { get; private set; }

        private double ContentHeight =>
            _cells.Sum(x => Math.Max(x.HeightRequest, 0)) + RowSpacing * Math.Max(_cells.Count - 1, 0);

        public void ScrollToItem(int section, int index, bool animated = true)
        {
            if (index < 0 || index >= _cells.Count)
            {
                return;
            }

            ScrolledToItem = _cells[index].BindingContext;
            var offset = _cells.Take(index).Sum(x => Math.Max(x.HeightRequest, 0)) + RowSpacing * index;
            SetScrollPosition(offset);
        }

        /// <summary>
        /// Plays a tap on a cell: runs ItemSelectedCommand with its item.
        /// </summary>
        public void SelectItem(object item)
        {
            if (ItemSelectedCommand?.CanExecute(item) == true)
            {
                ItemSelectedCommand.Execute(item);
            }
        }

        /// <summary>
        /// Plays a pull to refresh: sets IsRefreshing and runs RefreshCommand.
        /// </summary>
        public void Refresh()
        {
            if (!IsPullToRefreshEnabled)
            {
                return;
            }

            IsRefreshing = true;
            if (RefreshCommand?.CanExecute(null) == true)
            {
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// Plays a swipe that stops at offset y (kept within the content). Reaching the end of the
        /// list runs LoadMoreCommand.
        /// </summary>
        public void ScrollTo(double y)
        {
            var end = Math.Max(ContentHeight - Math.Max(Height, 0), 0);
            SetScrollPosition(Math.Min(Math.Max(y, 0), end));
            if (_cells.Count > 0 && ScrollPosition.Y >= end && LoadMoreCommand?.CanExecute(null) == true)
            {
                LoadMoreCommand.Execute(null);
            }
        }

        private void SetScrollPosition(double y)
        {
            ScrollPosition = new Point(0, y);
            OnScrollEvent?.Invoke(this, new ControlScrollEventArgs());
            OnStopScrollEvent?.Invoke(this, new ControlScrollEventArgs());
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (FastGridView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= view.OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += view.OnCollectionChanged;
            }

            view.SyncCells();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncCells();
        }

        /// <summary>
        /// Puts the cells in step with the items: a cell of the right type is re-bound to the item
        /// at its place, otherwise a new cell is made; cells past the last item go.
        /// </summary>
        private void SyncCells()
        {
            var items = _itemTemplateSelector == null || ItemsSource == null
                ? new List<object>()
                : ItemsSource.Cast<object>().ToList();
            for (var i = 0; i < items.Count; i++)
            {
                var template = _itemTemplateSelector.SelectTemplate(items[i]);
                if (i < _cells.Count && _cells[i].GetType() == template.CellType)
                {
                    if (!ReferenceEquals(_cells[i].BindingContext, items[i]))
                    {
                        _cells[i].BindingContext = items[i];
                    }

                    continue;
                }

                var cell = template.CreateCell();
                cell.BindingContext = items[i];
                if (i < _cells.Count)
                {
                    _cells[i] = cell;
                    _layout.Children[i] = cell;
                }
                else
                {
                    _cells.Add(cell);
                    _layout.Children.Add(cell);
                }
            }

            while (_cells.Count > items.Count)
            {
                _cells.RemoveAt(_cells.Count - 1);
                _layout.Children.RemoveAt(_layout.Children.Count - 1);
            }
        }
    }
}
