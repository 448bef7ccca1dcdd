namespace Common.Service.ServiceModel.GiftCard
{
    public class AddOrUpdateGiftCardResponse
    {
        /// <summary>
        /// A bare success flag; the saved card is not returned.
        /// </summary>
        public bool Result { get; set; }
    }
}
