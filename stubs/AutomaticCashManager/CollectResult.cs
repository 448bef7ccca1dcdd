// Stand-in for the automatic cash machine library (AutomaticCashManager): what emptying the
// machine took out, in pieces for each denomination and in totals.
using System.Collections.Generic;

namespace AutomaticCashManager
{
    public class CollectResult
    {
        public bool Result { get; set; }
        public Dictionary<float, int> CashIn { get; set; }
        public double TotalCoin { get; set; }
        public double TotalNote { get; set; }
        public double TotalCashIn { get; set; }
    }
}
