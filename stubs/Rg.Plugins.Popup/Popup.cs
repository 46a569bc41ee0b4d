// Stand-in for Rg.Plugins.Popup (not served by the registry): a popup page type, the plain
// animation settings its XAML sets, and a navigation service that keeps a real stack of the open
// popups and runs each page's appearing and disappearing. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Settings of a scale-in/scale-out animation; kept for the page, never played.
    /// </summary>
    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A content page shown above the app's pages by PopupNavigation.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public Animations.ScaleAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Keeps the open popups, top last. Pushing parents the page to the application and sends it
    /// appearing; popping sends disappearing and unparents it. Popping an empty stack fails.
    /// </summary>
    public class PopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_stack)
                {
                    return _stack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            lock (_stack)
            {
                if (_stack.Contains(page))
                {
                    return Task.FromException(new InvalidOperationException("The page is already in the popup stack."));
                }
                _stack.Add(page);
            }
            if (page.Parent == null && Application.Current != null)
            {
                page.Parent = Application.Current;
            }
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_stack)
            {
                if (_stack.Count == 0)
                {
                    return Task.FromException(new InvalidOperationException("No page in the popup stack."));
                }
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            Close(page);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            PopupPage[] pages;
            lock (_stack)
            {
                if (_stack.Count == 0)
                {
                    return Task.FromException(new InvalidOperationException("No page in the popup stack."));
                }
                pages = _stack.ToArray();
                _stack.Clear();
            }
            for (var i = pages.Length - 1; i >= 0; i--)
            {
                Close(pages[i]);
            }
            return Task.CompletedTask;
        }

        static void Close(PopupPage page)
        {
            page.SendDisappearing();
            if (page.Parent == Application.Current)
            {
                page.Parent = null;
            }
        }
    }
}
