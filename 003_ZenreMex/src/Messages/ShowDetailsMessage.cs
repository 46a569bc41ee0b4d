/*
 * Carries either a flat id or a news id, plus an IsFromPush flag.
 */
namespace ZenreMex.Messages
{
    public class ShowDetailsMessage : MessageBase
    {
        public string FlatId { get; set; }
        public string NewsId { get; set; }

        public bool IsFromPush { get; set; }

        /// <summary>
        /// Prefers FlatId; when FlatId is null, the news id is returned.
        /// </summary>
        public string Id => FlatId ?? NewsId;

        public ShowDetailsMessage(string flatId)
        {
            FlatId = flatId;
        }

        public ShowDetailsMessage(string flatId, bool isFromPush)
        {
            FlatId = flatId;
            IsFromPush = isFromPush;
        }

        /// <summary>
        /// Sets NewsId and leaves FlatId null, so Id yields the news id. The third bool tells this
        /// overload apart from the two-argument one.
        /// </summary>
        public ShowDetailsMessage(string newsId, bool isFromPush, bool isNews)
        {
            NewsId = newsId;
            IsFromPush = isFromPush;
        }
    }
}
