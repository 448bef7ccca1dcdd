using Common.Model;

namespace Common.Service.ServiceModel.Customers
{
    public class GetCustomerResponse
    {
        /// <summary>
        /// There is no Result flag here, unlike the other responses, so check CustomerModel for
        /// null.
        /// </summary>
        public CustomerModel CustomerModel { get; set; }
    }
}
