// Stand-in for the automatic cash machine library (AutomaticCashManager): a pay-out, either as
// pieces for each denomination or as a total amount.
using System.Collections.Generic;

namespace AutomaticCashManager
{
    public class CashOutRequest
    {
        internal readonly Dictionary<double, int> Pieces = new Dictionary<double, int>();

        public double TotalToSet { get; set; }

        public void AddCashOut(double denomination, int pieces)
        {
            Pieces[denomination] = pieces;
        }
    }
}
