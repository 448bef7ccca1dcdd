// Stand-in for the till's service layer over the central server (Client.Services). The server is
// not reachable, so nothing is saved there: AddOrUpdateCustomer answers null, which the till
// shows as a failed save.
using Common.Model;
using CR_ClientManagerService;

namespace Client.Services
{
    public class Service
    {
        public Service(ClientManagerService client)
        {
        }

        public CustomerModel AddOrUpdateCustomer(CustomerModel customer)
        {
            return null;
        }
    }
}
