// Stand-in for the automatic cash machine library (AutomaticCashManager): a pay-out, either as
// pieces for each denomination or as a total amount.
using System.Collections.Generic;

namespace AutomaticCashManager
{
    public class CashOutRequest
    {
        private readonly Dictionary<double, int> _pieces = new Dictionary<double, int>();

        public double TotalToSet { get; set; }

        public void AddCashOut(double denomination, int pieces)
        {
            _pieces[denomination] = pieces;
        }
    }
}
