using FFImageLoading.Forms;

namespace ZenreMex.Controls
{
    /// <summary>
    /// A photo that the platform draws blurred (the flat card of a listing not yet unlocked); it
    /// loads like any CachedImage and keeps IsLoading while it does.
    /// </summary>
    public class BlurredImage : CachedImage
    {
    }
}
