// Stand-in for the card terminal library (PosManager): a terminal the till can ask for a card
// payment. The answer tells whether the payment went through (Item1) and gives the lines of the
// terminal's receipt (Item2).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PosManager
{
    public interface IPos
    {
        Task<Tuple<bool, List<string>>> PaymentRequest(bool bankit, double amount, string terminalCode);
    }
}
