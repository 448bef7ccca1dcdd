// Stand-in for the client of the PromoShop loyalty service (FidelityEngineManager.PromoShops).
// The service is not reachable: every call answers without an "OK" outcome, so the till treats
// the card as not valid and assigns no points.
using System.Threading.Tasks;
using Common.Service.ServiceModel.FidelityPromoShop;

namespace FidelityEngineManager.PromoShops
{
    public static class PromoShopManager
    {
        public static Task<FidelityETXPromoShopResponse> GetCustomerPoint(string endPoint, string societyCode, string fidelityCode, string password)
        {
            return Task.FromResult(new FidelityETXPromoShopResponse());
        }

        public static Task<FidelityETXPromoShopResponse> AssignPoint(string endPoint, string societyCode, string fidelityCode, string password, int operationType, int storeId, double amount)
        {
            return Task.FromResult(new FidelityETXPromoShopResponse());
        }
    }
}
