// Stand-in for the client of the ArdWallet loyalty service (Common.ExternalFidelity). The
// service is not reachable: every reading comes back failed, with the error set and no coupons.
using System.Net.Http;
using System.Threading.Tasks;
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
            return Task.FromResult(new ArdWalletReadResponse { Ex = new HttpRequestException("Servizio ArdWallet non raggiungibile.") });
        }
    }
}
