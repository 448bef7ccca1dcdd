using Common.Model;

namespace Common.Service.ServiceModel.GiftCard
{
    public class GetGiftCardForCashResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// GiftCardsModel stays null unless assigned, so read it together with Result.
        /// </summary>
        public GiftCardsModel GiftCardsModel { get; set; }
    }
}
