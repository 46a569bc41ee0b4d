using System.Threading.Tasks;
using ZenreMex.Entities.Base;
using ZenreMex.Helpers;

namespace ZenreMex.Utils
{
    /// <summary>
    /// Sends a user's written review to the reviews chat. The review's text already carries the
    /// device header and is escaped for the query string.
    /// </summary>
    public static class ReviewsSender
    {
        public static Task SendReview(Review review) =>
            Task.Run(() => new TgHelper().PostEscapedReview(review.UserMessage));
    }
}
