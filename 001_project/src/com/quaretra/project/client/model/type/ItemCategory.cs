/*
 * Kinds of item, used as RecentProvide.item and as CashPurchaseEventData.paymentCategory.
 */
namespace com.quaretra.project.client.model.type
{
    public enum ItemCategory
    {
        CARD_PACK_NORMAL,
        CARD_PACK_PREMIUM,
        CARD_PACK_SPECIAL,
        CARD_PACK_EVENT,
        CARD_INVENTORY_EXPAND,
        DIAMOND,
        RHYTHM_POINT,
        HEADPHONE,
        NICKNAME_CHANGER,
        /// <summary>
        /// The FREE_ kinds pair with Player's free balances.
        /// </summary>
        FREE_DIAMOND,
        FREE_RHYTHM_POINT,
        FREE_HEADPHONE,
    }
}
