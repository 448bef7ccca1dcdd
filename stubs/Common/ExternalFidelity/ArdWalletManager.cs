// Stand-in for the client of the ArdWallet loyalty service (Common.ExternalFidelity): the
// service's cards are the LoyaltyCards of the stand-ins' own database and their coupons its
// ArdWalletCoupons. A known card reads with its holder, whether it is active, and its coupons;
// an unknown one fails with the error set.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CR_ClientManagerService;
using StandardHelper.Models.ArdWallet;

namespace Common.ExternalFidelity
{
    public class ArdWalletManager
    {
        private ArdWalletManager()
        {
        }

        public static ArdWalletManager Instance(string endPoint, string user, string password)
        {
            return new ArdWalletManager();
        }

        public Task<ArdWalletReadResponse> ReadCode(string code)
        {
            return Task.Run(() =>
            {
                using (var db = new StandInEntities())
                {
                    var card = db.LoyaltyCards.Find(code);
                    return card == null
                        ? new ArdWalletReadResponse { Ex = new KeyNotFoundException($"Carta {code} sconosciuta.") }
                        : new ArdWalletReadResponse { status = card.Active, name = card.Holder, coupons = new List<ArdWalletCoupon>(db.ArdWalletCoupons.Where(c => c.CardCode == code)) };
                }
            });
        }
    }
}
