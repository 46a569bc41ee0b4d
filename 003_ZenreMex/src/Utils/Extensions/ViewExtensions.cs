/*
 * Walks an element tree depth-first through layout children and calls OnDetachedFromRoot on each
 * IDetachAwareView it reaches. Layouts are only recursed into and are never notified themselves.
 */
using Xamarin.Forms;

namespace ZenreMex.Utils.Extensions
{
    public static class ViewExtensions
    {
        public static void OnDetachedFromParent(this Element v)
        {
            if (v is Layout layout)
            {
                foreach (Element child in ((ILayoutController)layout).Children)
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
