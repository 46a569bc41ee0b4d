// Stand-in for PanCardView (not served by the registry): a card gallery that keeps its items,
// template and selected index, shows the selected item's card (built from ItemTemplate) as its
// child, moves on through SlideToNextCardCommand, and raises UserInteracted when the user swipes
// (played by Swipe). Nothing is drawn or animated.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PanCardView.EventArgs;
using PanCardView.Utility;
using Xamarin.Forms;

namespace PanCardView.EventArgs
{
    public sealed class UserInteractedEventArgs : System.EventArgs
    {
        public UserInteractedEventArgs(int index)
        {
            Index = index;
        }

        /// <summary>
        /// The selected index when the user touched the gallery.
        /// </summary>
        public int Index { get; }
    }
}

namespace PanCardView.Utility
{
    public sealed class AsyncCommand : ICommand
    {
        private readonly Func<object, Task> _execute;

        public AsyncCommand(Func<object, Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public Task ExecuteAsync(object parameter)
        {
            return _execute(parameter);
        }
    }
}

namespace PanCardView
{
    public delegate void CardsViewUserInteractedHandler(CardsView view, UserInteractedEventArgs args);

    public class CardsView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(CardsView), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
            typeof(DataTemplate), typeof(CardsView), propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCard());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex),
            typeof(int), typeof(CardsView), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCard());

        /// <summary>
        /// This value is only stored: nothing in this stub reads it. In PanCardView it switches the
        /// animation of moves made in code, such as SlideToNextCardCommand, on or off.
        /// </summary>
        public static readonly BindableProperty IsAutoNavigatingAnimationEnabledProperty =
            BindableProperty.Create(nameof(IsAutoNavigatingAnimationEnabled), typeof(bool), typeof(CardsView), true);

        public CardsView()
        {
            SlideToNextCardCommand = new AsyncCommand(parameter =>
            {
                if (SelectedIndex < ItemsCount - 1)
                {
                    SelectedIndex++;
                }

                return Task.CompletedTask;
            });
        }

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

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsAutoNavigatingAnimationEnabled
        {
            get => (bool)GetValue(IsAutoNavigatingAnimationEnabledProperty);
            set => SetValue(IsAutoNavigatingAnimationEnabledProperty, value);
        }

        public int ItemsCount => ItemsSource?.Cast<object>().Count() ?? 0;

        /// <summary>
        /// Moves to the next card; the last card stays.
        /// </summary>
        public AsyncCommand SlideToNextCardCommand { get; }

        public event CardsViewUserInteractedHandler UserInteracted;

        /// <summary>
        /// Plays a user's swipe: UserInteracted, then the next (forward) or previous card, where
        /// there is one.
        /// </summary>
        public void Swipe(bool forward)
        {
            UserInteracted?.Invoke(this, new UserInteractedEventArgs(SelectedIndex));
            var index = SelectedIndex + (forward ? 1 : -1);
            if (index >= 0 && index < ItemsCount)
            {
                SelectedIndex = index;
            }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CardsView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= view.OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += view.OnCollectionChanged;
            }

            view.ShowCard();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowCard();
        }

        /// <summary>
        /// Makes the selected item's card (from ItemTemplate) the only child.
        /// </summary>
        private void ShowCard()
        {
            Children.Clear();
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);
            if (item == null || ItemTemplate == null)
            {
                return;
            }

            // Only the selected item's card is built here. PanCardView also keeps cards for the
            // neighbouring items as back views, which its swipe gestures and animations use.
            var card = (View)ItemTemplate.CreateContent();
            card.BindingContext = item;
            Children.Add(card, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
        }
    }
}
