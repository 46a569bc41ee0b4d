using Xamarin.Forms;

namespace ZenreMex.Utils.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Walks layouts recursively; a layout that also implements IDetachAwareView is not
        /// notified itself.
        /// </summary>
        public static void OnDetachedFromParent(this Element v)
        {
            if (v is Layout<View> layout)
            {
                foreach (View child in layout.Children)
                {
                    child.OnDetachedFromParent();
                }
            }
            else if (v is IDetachAwareView view)
            {
                view.OnDetachedFromRoot();
            }
        }
    }
}
