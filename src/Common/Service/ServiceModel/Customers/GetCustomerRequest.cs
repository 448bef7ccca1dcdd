using ServiceStack;

namespace Common.Service.ServiceModel.Customers
{
    /// <summary>
    /// IReturn tells ServiceStack clients to read the reply as GetCustomerResponse.
    /// </summary>
    public class GetCustomerRequest : IReturn<GetCustomerResponse>
    {
        public GetCustomerRequest(long customerId)
        {
            CustomerId = customerId;
        }

        public long CustomerId { get; set; }
    }
}
