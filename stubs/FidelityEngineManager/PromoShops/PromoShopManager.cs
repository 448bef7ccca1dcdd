// Stand-in for the client of the PromoShop loyalty service (FidelityEngineManager.PromoShops):
// the service's cards are the LoyaltyCards of the stand-ins' own database. A known, active card
// answers "OK" with its points as balance; an assignment records the amount against it and adds
// its points. Any other card answers "KO".
using System.Threading.Tasks;
using Common.Service.ServiceModel.FidelityPromoShop;
using CR_ClientManagerService;

namespace FidelityEngineManager.PromoShops
{
    public static class PromoShopManager
    {
        public static Task<FidelityETXPromoShopResponse> GetCustomerPoint(string endPoint, string societyCode, string fidelityCode, string password)
        {
            return Task.Run(() =>
            {
                using (var db = new StandInEntities())
                {
                    return response(db.LoyaltyCards.Find(fidelityCode));
                }
            });
        }

        public static Task<FidelityETXPromoShopResponse> AssignPoint(string endPoint, string societyCode, string fidelityCode, string password, int operationType, int storeId, double amount)
        {
            return Task.Run(() => response(LoyaltyCards.Assign(fidelityCode, amount)));
        }

        private static FidelityETXPromoShopResponse response(LoyaltyCards card)
        {
            return card?.Active == true
                ? new FidelityETXPromoShopResponse { esito = "OK", saldo_cliente = card.Points }
                : new FidelityETXPromoShopResponse { esito = "KO" };
        }
    }
}
