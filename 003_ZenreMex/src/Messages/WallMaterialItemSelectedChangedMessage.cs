/*
 * Carries one WallMaterialFilterItem in Item, a public field rather than a property, set by the
 * constructor.
 */
using ZenreMex.Entities;

namespace ZenreMex.Messages
{
    public class WallMaterialItemSelectedChangedMessage : MessageBase
    {
        public WallMaterialFilterItem Item;

        public WallMaterialItemSelectedChangedMessage(WallMaterialFilterItem item)
        {
            Item = item;
        }
    }
}
