using Android.Content;

namespace ZenreMex.Droid.Implementation
{
    /// <summary>
    /// Converts between scaled units (dp, as Xamarin.Forms sizes are) and screen pixels by the
    /// display density.
    /// </summary>
    public class DimenUtil
    {
        public static float ScaledToPx(Context context, float scaled)
            => scaled * context.Resources.DisplayMetrics.Density;

        private static float Density => Android.App.Application.Context.Resources.DisplayMetrics.Density;

        public double PxToScaled(double px) => px / Density;

        public double ScaledToPx(double scaled) => scaled * Density;
    }
}
