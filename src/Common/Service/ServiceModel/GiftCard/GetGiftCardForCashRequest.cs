using ServiceStack;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// IReturn makes ServiceStack clients read the reply as GetGiftCardForCashResponse.
    /// </summary>
    public class GetGiftCardForCashRequest : IReturn<GetGiftCardForCashResponse>
    {
        public GetGiftCardForCashRequest(string cardCode)
        {
            CardCode = cardCode;
        }

        public string CardCode { get; set; }
    }
}
