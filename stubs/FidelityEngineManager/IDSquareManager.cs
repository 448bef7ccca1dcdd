// Stand-in for the client of the IdSquare loyalty service (FidelityEngineManager). The service
// is not reachable: the call fails, as a lost connection would, and no points are assigned.
using System.Net.Http;
using System.Threading.Tasks;

namespace FidelityEngineManager
{
    public static class IDSquareManager
    {
        public static Task AssignTheLoyaltyPointsIdSquare(string endPoint, out string result, string societyCode, string fidelityCode, string password, int operationType, string documentCode, decimal amount, string cediCode)
        {
            result = null;
            return Task.FromException(new HttpRequestException("Servizio IdSquare non raggiungibile: nessun punto assegnato."));
        }
    }
}
