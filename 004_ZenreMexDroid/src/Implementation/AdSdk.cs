// Stand-in for the ad SDK (interstitial, rewarded and banner ads), an ad service that can't be had
// here: ads play one after another, each for AdLength, and end watched unless the person closes
// it first; the banner keeps whether it is shown. Nothing is shown on a screen.
using System;
using System.Threading.Tasks;

namespace ZenreMex.Droid.Implementation
{
    public static class AdSdk
    {
        private static readonly object Gate = new object();
        private static TaskCompletionSource<bool> _closed;
        private static Task<bool> _playing;

        /// <summary>How long an ad plays.</summary>
        public static TimeSpan AdLength { get; set; } = TimeSpan.FromSeconds(15);

        public static bool BannerShown { get; private set; }

        /// <summary>True while an ad is on show or waits for its turn.</summary>
        public static bool IsPlaying
        {
            get
            {
                lock (Gate)
                {
                    return _playing != null && !_playing.IsCompleted;
                }
            }
        }

        /// <summary>
        /// Plays an ad after those asked for before it: true when it ran to its end, false when it was
        /// closed before.
        /// </summary>
        public static Task<bool> Play()
        {
            lock (Gate)
            {
                _playing = PlayAfter(_playing ?? Task.FromResult(true));
                return _playing;
            }
        }

        private static async Task<bool> PlayAfter(Task before)
        {
            await before.ConfigureAwait(false);
            var closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (Gate)
            {
                _closed = closed;
            }
            var end = Task.Delay(AdLength);
            return await Task.WhenAny(end, closed.Task).ConfigureAwait(false) == end;
        }

        /// <summary>The person closes the ad on show; the next one asked for then plays.</summary>
        public static void Close()
        {
            lock (Gate)
            {
                _closed?.TrySetResult(true);
            }
        }

        public static void ShowBanner(bool show) => BannerShown = show;
    }
}
