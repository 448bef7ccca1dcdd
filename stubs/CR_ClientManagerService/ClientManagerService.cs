// Stand-in for the client of the central server the till logs into (CR_ClientManagerService).
// No server is reachable: Connect answers false (the till shows its server error and goes on
// offline), the server names no database, and every request gets a failed response.
using System.Threading.Tasks;

namespace CR_ClientManagerService
{
    public class ClientManagerService
    {
        public ClientManagerService(string username, string password, string serverAddress, int cashVersion, int port)
        {
            EncryptedClient = new EncryptedServiceClient();
        }

        public EncryptedServiceClient EncryptedClient { get; }

        /// <summary>The central database's name as the server gives it; null while not connected.</summary>
        public string ServerDbName { get; }

        /// <summary>The central database's address as the server gives it; null while not connected.</summary>
        public string ServerDbAddress { get; }

        public Task<bool> Connect()
        {
            return Task.FromResult(false);
        }

        public void Login()
        {
        }

        public void Disconnect()
        {
        }
    }
}
