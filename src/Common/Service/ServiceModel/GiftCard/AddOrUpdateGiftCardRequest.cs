using ServiceStack;
using Common.Model;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// IReturn types the ServiceStack reply as AddOrUpdateGiftCardResponse, which is a bare success
    /// flag.
    /// </summary>
    public class AddOrUpdateGiftCardRequest : IReturn<AddOrUpdateGiftCardResponse>
    {
        public AddOrUpdateGiftCardRequest(GiftCardsModel giftCard, bool isCash)
        {
            GiftCardsModel = giftCard;
            IsCash = isCash;
        }

        public GiftCardsModel GiftCardsModel { get; set; }
        public bool IsCash { get; set; }
    }
}
