/*
 * Renders Xamarin.Forms tabbed pages on Android and tints the bottom-bar tab icons with the page's
 * selected and unselected tab colours. OnElementChanged detaches the previous bar's handler,
 * searches the renderer's view tree for a BottomNavigationView and subscribes to its selection
 * event. The first OnLayout after that paints every icon once, and afterwards the selection
 * handler moves the selected tint from the remembered item to the tapped one. When the page sets
 * neither colour, or no bar is found, _bottomNavigationView stays null and icons are left alone.
 */
using System;
using Android.Content;
using Android.Support.Design.Internal;
using Android.Support.Design.Widget;
using Android.Views;
using ZenreMex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using NavigationPage = Xamarin.Forms.NavigationPage;
using TabbedPage = Xamarin.Forms.TabbedPage;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(TabbedPage), typeof(ExtendedTabbedPageRenderer))]

namespace ZenreMex.Droid.Renderers
{
    public class ExtendedTabbedPageRenderer : TabbedPageRenderer
    {
        /// <summary>
        /// Icon tinting happens only when this field is non-null, and OnElementChanged resets it to
        /// null each time it runs.
        /// </summary>
        private TabbedPage _tabbedPage;
        private BottomNavigationView _bottomNavigationView;
        /// <summary>
        /// The item currently painted with the selected colour, so the next selection can repaint
        /// it with the unselected colour.
        /// </summary>
        private IMenuItem _lastItemSelected;
        /// <summary>
        /// Set back to true whenever a new bar is hooked up, so the next layout repaints all icons.
        /// </summary>
        private bool _firstTime = true;
        private Color unselectedColor;
        private Color selectedColor;

        public ExtendedTabbedPageRenderer(Context context) : base(context)
        {

        }

        /// <summary>
        /// Finds the bottom bar and takes the page's tab colours; the icons are tinted only when the
        /// page sets them (SelectedTabColor, UnselectedTabColor).
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            // The old bar's handler is removed first, so repeated element changes never leave two
            // subscriptions on the same bar.
            if (_bottomNavigationView != null)
                _bottomNavigationView.NavigationItemSelected -= BottomNavigationView_NavigationItemSelected;
            _bottomNavigationView = null;
            _tabbedPage = e.NewElement;
            // && binds tighter than ||, so this returns when there is no page, or when both
            // colours are default; one set colour is enough to continue.
            if (_tabbedPage == null || _tabbedPage.SelectedTabColor.IsDefault && _tabbedPage.UnselectedTabColor.IsDefault)
                return;

            selectedColor = _tabbedPage.SelectedTabColor.ToAndroid();
            unselectedColor = _tabbedPage.UnselectedTabColor.ToAndroid();
            // The search starts at this renderer, after base.OnElementChanged has run, and yields
            // null when no bar is in the tree.
            _bottomNavigationView = FindBottomNavigationView(this);
            if (_bottomNavigationView != null)
            {
                _bottomNavigationView.NavigationItemSelected += BottomNavigationView_NavigationItemSelected;
                _firstTime = true;
            }
        }

        /// <summary>
        /// Depth-first search in child order: each direct child is checked before descending into
        /// it, and the first match wins, so with two bars the earlier one in the tree is returned.
        /// </summary>
        static BottomNavigationView FindBottomNavigationView(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (child is BottomNavigationView found)
                    return found;
                if (child is ViewGroup inner && FindBottomNavigationView(inner) is BottomNavigationView deeper)
                    return deeper;
            }
            return null;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Runs on every layout pass, so any tint list the bar gets again is cleared each time
            // before the colour filters matter.
            base.OnLayout(changed, l, t, r, b);

            // Remove color of selection by default
            if (_bottomNavigationView != null)
                _bottomNavigationView.ItemIconTintList = null;

            if (_firstTime && _bottomNavigationView != null)
            {
                // Menu items are matched to the page's children by index, assuming one item per
                // child in the same order.
                for (int i = 0; i < Element.Children.Count; i++)
                {
                    var item = _bottomNavigationView.Menu.GetItem(i);

                    if (item != null)
                    {
                        // Only the item whose id equals the bar's SelectedItemId gets the selected
                        // colour; e.g. with three tabs and the second selected, items 0 and 2 get
                        // unselected and item 1 is remembered.
                        if (_bottomNavigationView.SelectedItemId == item.ItemId)
                        {
                            SetColorFilter(item.Icon, selectedColor);
                            _lastItemSelected = item;
                        }

                        else
                        {
                            SetColorFilter(item.Icon, unselectedColor);
                        }
                    }
                }

                // Later layouts skip this loop, so the tints set by the selection handler are not
                // overwritten.
                _firstTime = false;
            }
        }

        /// <summary>
        /// Example: tab A selected, user taps B: A gets the unselected colour, B the selected one,
        /// and B becomes the remembered item.
        /// </summary>
        private void BottomNavigationView_NavigationItemSelected(object sender, BottomNavigationView.NavigationItemSelectedEventArgs e)
        {
            // Before the first layout no item is remembered yet.
            if (_lastItemSelected != null)
                SetColorFilter(_lastItemSelected.Icon, unselectedColor);
            SetColorFilter(e.Item.Icon, selectedColor);
            _lastItemSelected = e.Item;
            // Forwards to the base renderer's handling so the tab switch itself still takes place.
            base.OnNavigationItemSelected(e.Item);
        }

        // It is obsolete in API 29, but needed for previous versions
        public static void SetColorFilter(Android.Graphics.Drawables.Drawable drawable, Color color)
        {
            // A tab without an icon has nothing to tint.
            if (drawable == null)
                return;

            // SrcIn keeps the icon's shape (its alpha) and replaces its colours with the given
            // one; both branches use that mode.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
                drawable.SetColorFilter(new Android.Graphics.BlendModeColorFilter(color, Android.Graphics.BlendMode.SrcIn));
            else
                drawable.SetColorFilter(color, Android.Graphics.PorterDuff.Mode.SrcIn);
        }

        /// <summary>
        /// Expects the menu view to be the bar's first child and returns quietly if it is not; any
        /// exception is swallowed, leaving labels unchanged.
        /// </summary>
        static void RemoveLabels(ViewGroup bottomNavigationView)
        {
            try
            {
                var menuView = bottomNavigationView.GetChildAt(0) as BottomNavigationMenuView;
                if (menuView == null)
                    return;

                // Unlabeled
                menuView.LabelVisibilityMode = 2;
                // Refreshes the item views so the new label mode is applied.
                menuView.UpdateMenuView();
            }
            catch (Exception)
            {
            }
        }
    }
}
