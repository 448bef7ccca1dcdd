using ServiceStack;
using Common.Enum;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// IReturn makes ServiceStack clients read the reply as GetDefaultNumerationDefaultResponse;
    /// IsCash is sent as given.
    /// </summary>
    public class GetDefaultNumerationDefaultRequest : IReturn<GetDefaultNumerationDefaultResponse>
    {
        public GetDefaultNumerationDefaultRequest(NumerationType numerationType, bool isCash)
        {
            NumerationType = numerationType;
            IsCash = isCash;
        }

        public NumerationType NumerationType { get; set; }
        public bool IsCash { get; set; }
    }
}
