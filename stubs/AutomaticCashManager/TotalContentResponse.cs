// Stand-in for the automatic cash machine library (AutomaticCashManager): the machine's content.
// The dictionaries give the pieces held for each denomination; "payable" is what it can pay
// out, "bank" what it keeps.
using System.Collections.Generic;

namespace AutomaticCashManager
{
    public class TotalContentResponse
    {
        public bool Result { get; set; }
        public Dictionary<float, int> CoinPayable { get; set; }
        public Dictionary<float, int> NotePayable { get; set; }
        public Dictionary<float, int> CoinBank { get; set; }
        public Dictionary<float, int> NoteBank { get; set; }
        public double TotalPayableCoin { get; set; }
        public double TotalPayableNote { get; set; }
        public double TotalPayable { get; set; }
        public double TotalBankCoin { get; set; }
        public double TotalBankNote { get; set; }
        public double TotalBank { get; set; }
        public double TotalCoin { get; set; }
        public double TotalNote { get; set; }
        public double TotalContent { get; set; }
    }
}
