/*
 * Pairs a client id with a user's message text and holds no logic.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Entities.Enums;

namespace ZenreMex.Entities.Base
{
    public class Review
    {
        public string ClientId { get; set; }
        public string UserMessage { get; set; }
    }
}
