using Xamarin.Forms;

namespace ZenreMex.Controls.Effects
{
    /// <summary>
    /// A drop shadow behind a label's text: Radius is the blur, DistanceX/DistanceY the offset, all
    /// in device-independent units. The platform part resolves it by "ZenreMex.ShadowEffect".
    /// </summary>
    public class ShadowEffect : RoutingEffect
    {
        public ShadowEffect() : base("ZenreMex.ShadowEffect")
        {
        }

        public float Radius { get; set; }

        public float DistanceX { get; set; }

        public float DistanceY { get; set; }

        public Color Color { get; set; }
    }
}
