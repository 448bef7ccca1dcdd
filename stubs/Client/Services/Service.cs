// Stand-in for the till's service layer over the central server (Client.Services): it keeps the
// customers in the central database the server names, where a new customer gets its ID. A
// failed save answers null, which the till shows as such.
using System;
using Common.Helper;
using Common.Model;
using CR_ClientManagerService;
using DbManager.DbOperatons;
using ServiceStack;

namespace Client.Services
{
    public class Service
    {
        private readonly ClientManagerService _client;

        public Service(ClientManagerService client)
        {
            _client = client;
        }

        public CustomerModel AddOrUpdateCustomer(CustomerModel customer)
        {
            try
            {
                using (var db = _client.CentralDatabase())
                {
                    var row = db.Customers.Find(customer.ID) ?? db.Customers.Add(new Customers());
                    row.PopulateWith(customer);
                    db.SaveChanges();
                    customer.ID = row.ID;
                    return customer;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }
    }
}
