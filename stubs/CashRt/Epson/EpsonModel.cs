// Stand-in for the CashRt library's list of Epson printer models; the till names only this one.
namespace CashRt.Epson
{
    public enum EpsonModel
    {
        TM_T88V
    }
}
