using ServiceStack;
using Common.Model;
using Common.Service.ServiceModel.Numerations.Response;

namespace Common.Service.ServiceModel.Numerations.Request
{
    /// <summary>
    /// IReturn types the reply, and TakeNumerationResponse returns a NumerationsModel of its own.
    /// </summary>
    public class TakeNumerationRequest : IReturn<TakeNumerationResponse>
    {
        public TakeNumerationRequest(NumerationsModel numeration, bool isCash)
        {
            NumerationsModel = numeration;
            IsCash = isCash;
        }

        public NumerationsModel NumerationsModel { get; set; }
        public bool IsCash { get; set; }
    }
}
