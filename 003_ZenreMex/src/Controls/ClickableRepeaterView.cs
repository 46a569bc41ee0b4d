using System;
using Xamarin.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A RepeaterView whose item views answer a tap (OnItemClicked) and a double tap
    /// (OnItemDoubleClicked) with their item.
    /// </summary>
    public class ClickableRepeaterView : RepeaterView
    {
        public event EventHandler<object> OnItemClicked;

        public event EventHandler<object> OnItemDoubleClicked;

        protected override View CreateItemView(object item)
        {
            var view = base.CreateItemView(item);
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += (sender, e) => OnItemClicked?.Invoke(this, item);
            view.GestureRecognizers.Add(tap);
            var doubleTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            doubleTap.Tapped += (sender, e) => OnItemDoubleClicked?.Invoke(this, item);
            view.GestureRecognizers.Add(doubleTap);
            return view;
        }
    }
}
