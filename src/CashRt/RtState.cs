using System;

namespace CashRt
{
    /// <summary>
    /// State flags of the fiscal printer: Cocoa cover open, Carta out of paper, FinCarta paper
    /// nearly out, Taglio cutter fault, ErGenerico any other error.
    /// </summary>
    [Flags]
    public enum RtState
    {
        Cocoa = 1 << 0,
        Carta = 1 << 1,
        FinCarta = 1 << 2,
        Taglio = 1 << 3,
        ErGenerico = 1 << 4,

        // Closing a sale and a warehouse movement spell the paper-out state these ways.
        EndPaper = Carta,
        CASH_RT__exState_Paper_End = Carta
    }
}
