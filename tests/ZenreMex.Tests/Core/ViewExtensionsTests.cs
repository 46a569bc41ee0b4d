/*
 * Checks that OnDetachedFromParent reaches a detach-aware view nested in a layout, a scroll view
 * and a frame.
 */
using Xamarin.Forms;
using Xunit;
using ZenreMex.Utils.Extensions;

namespace ZenreMex.Tests.Core
{
    public class ViewExtensionsTests
    {
        class DetachProbe : BoxView, IDetachAwareView
        {
            public bool Detached;

            public void OnDetachedFromRoot() => Detached = true;
        }

        [Fact]
        public void OnDetachedFromParent_ReachesViewsInsideSingleChildContainers()
        {
            var probe = new DetachProbe();
            // The probe sits three containers deep, below two single-child ones.
            new StackLayout { Children = { new ScrollView { Content = new Frame { Content = probe } } } }.OnDetachedFromParent();
            Assert.True(probe.Detached);
        }
    }
}
