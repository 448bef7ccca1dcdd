// Stand-in for the client of the IdSquare loyalty service (FidelityEngineManager): the service's
// cards are the LoyaltyCards of the stand-ins' own database. An assignment records the amount
// against a known, active card and adds its points; for any other card the call fails.
using System.Net.Http;
using System.Threading.Tasks;
using CR_ClientManagerService;

namespace FidelityEngineManager
{
    public static class IDSquareManager
    {
        public static Task AssignTheLoyaltyPointsIdSquare(string endPoint, out string result, string societyCode, string fidelityCode, string password, int operationType, string documentCode, decimal amount, string cediCode)
        {
            var card = LoyaltyCards.Assign(fidelityCode, (double)amount);
            result = card == null ? $"Carta {fidelityCode} non valida" : $"Carta {fidelityCode}, documento {documentCode}: {card.Points} punti";
            return card == null ? Task.FromException(new HttpRequestException(result)) : Task.CompletedTask;
        }
    }
}
