using CashRt;
using Common.Model;
using DbCashManager;
using DbManager;

using E_Payments;
using FidelityEngineManager;

using SymeLor.Windows;


using PosManager;

using ServiceStack.Text;

using StandardHelper;
using StandardHelper.Models;

using System.Data.Common;
using System.Printing;
using System.Windows;

using VisualApplicationFramework;

using AutomaticCashManager;





namespace SymeLor.Windows
{
    public partial class MainDashboard : PageCashAncestral
    {
    }
}
