/*
 * Keeps Children in step with ItemsSource, one view per item from CreateItemView. Build clears and
 * recreates all of them whenever ItemsSource or ItemTemplate is replaced, or an observable source
 * raises CollectionChanged. OnItemsSourceChanged moves the CollectionChanged subscription from the
 * old collection to the new one, so only the current source triggers rebuilds. Subclasses override
 * CreateItemView to decorate each view, and the view it returns is added unchanged.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A stack of views, one per item of ItemsSource made from ItemTemplate (the item is its
    /// binding context); it is rebuilt when the items or the collection change.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).Build());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        protected virtual View CreateItemView(object item)
        {
            // A DataTemplateSelector picks a template for each item; a plain template is used for
            // all items.
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template?.CreateContent();
            // A ViewCell yields its View. With no template, or content that is not a View, a Label
            // shows the item's text (empty for a null item).
            var view = content is ViewCell cell ? cell.View : content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (RepeaterView)bindable;
            // Unhooking the old collection stops it from rebuilding this view after it has been
            // replaced.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= view.OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += view.OnCollectionChanged;
            }

            view.Build();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            // Each rebuild recreates every view, so adding one item to a list of 10 builds 11 new
            // views.
            Children.Clear();
            // A null ItemsSource leaves the stack empty.
            if (ItemsSource == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                Children.Add(CreateItemView(item));
            }
        }
    }
}
