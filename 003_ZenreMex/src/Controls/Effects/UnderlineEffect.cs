using Xamarin.Forms;

namespace ZenreMex.Controls.Effects
{
    /// <summary>
    /// Underlines a label's text; the platform part resolves it by "ZenreMex.UnderlineEffect".
    /// </summary>
    public class UnderlineEffect : RoutingEffect
    {
        public UnderlineEffect() : base("ZenreMex.UnderlineEffect")
        {
        }
    }
}
