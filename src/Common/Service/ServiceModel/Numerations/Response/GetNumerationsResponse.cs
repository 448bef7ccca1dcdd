using System.Collections.Generic;
using Common.Model;

namespace Common.Service.ServiceModel.Numerations.Response
{
    public class GetNumerationsResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// Null unless assigned; nothing here creates an empty sequence.
        /// </summary>
        public IEnumerable<NumerationsModel> NumerationsModels { get; set; }
    }
}
