// Stand-in for the automatic cash machine library (AutomaticCashManager): the machines that also
// take deposits, pay out, report and empty their content and can be reset.
using System.Threading.Tasks;

namespace AutomaticCashManager
{
    public interface IAutomaticCashFull : IAutomaticCash
    {
        Task<CashResult> StartCashin();
        Task StopCashin();
        Task CancelCashin();
        Task<CashResult> CashoutAsync(CashOutRequest request);
        Task<TotalContentResponse> GetTotalContentAsync();
        Task<CollectResult> Collect(bool onlyExceeded);
        Task<CashResult> Reset();
    }
}
