// Stand-in for the client of the central server the till logs into (CR_ClientManagerService).
// The server is this stand-in, on this machine: connecting names the central database its data
// lives in (CashServer, in the folder of the CashServerDbIp setting, as the till's invoices),
// and the requests are answered from it and from the stand-ins' own database (StandInEntities).
// The till's operator has already logged in at the till, so the login asks nothing more.
using System.Threading.Tasks;
using Common.GlobalProperties;
using DbManager.DbOperatons;
using StandardHelper.Enum;

namespace CR_ClientManagerService
{
    public class ClientManagerService
    {
        public ClientManagerService(string username, string password, string serverAddress, int cashVersion, int port)
        {
            EncryptedClient = new EncryptedServiceClient(this);
        }

        public EncryptedServiceClient EncryptedClient { get; }

        /// <summary>The central database's name as the server gives it; null while not connected.</summary>
        public string ServerDbName { get; private set; }

        /// <summary>The central database's address as the server gives it; null while not connected.</summary>
        public string ServerDbAddress { get; private set; }

        public Task<bool> Connect()
        {
            ServerDbName = "CashServer";
            ServerDbAddress = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.CashServerDbIp);
            return Task.FromResult(true);
        }

        public void Login()
        {
        }

        public void Disconnect()
        {
            ServerDbName = ServerDbAddress = null;
        }

        /// <summary>The central database, where the server keeps customers, documents and tills.</summary>
        internal DatabaseEntities CentralDatabase()
        {
            return new DatabaseEntities(false, 60, ServerDbAddress, ServerDbName, GlobalStaticMethods.UserDb, GlobalStaticMethods.PswDb);
        }
    }
}
