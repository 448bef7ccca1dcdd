using ServiceStack;
using Common.Model.Filter;
using Common.Service.ServiceModel.Numerations.Response;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// IReturn makes ServiceStack clients read the reply as GetNumerationsResponse.
    /// </summary>
    public class GetNumerationsRequest : IReturn<GetNumerationsResponse>
    {
        public GetNumerationsRequest(NumerationsFilter filter)
        {
            Filter = filter;
        }

        public NumerationsFilter Filter { get; set; }
    }
}
