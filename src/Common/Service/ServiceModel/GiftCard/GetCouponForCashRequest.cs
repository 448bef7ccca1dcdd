using ServiceStack;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// IReturn makes ServiceStack clients read the reply as GetCouponForCashResponse.
    /// </summary>
    public class GetCouponForCashRequest : IReturn<GetCouponForCashResponse>
    {
        public GetCouponForCashRequest(string code)
        {
            Code = code;
        }

        public string Code { get; set; }
    }
}
