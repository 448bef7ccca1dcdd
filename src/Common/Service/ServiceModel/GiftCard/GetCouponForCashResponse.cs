using Common.Model;

namespace Common.Service.ServiceModel.GiftCard
{
    public class GetCouponForCashResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// CouponModel stays null unless assigned, so read it together with Result.
        /// </summary>
        public CouponModel CouponModel { get; set; }
    }
}
