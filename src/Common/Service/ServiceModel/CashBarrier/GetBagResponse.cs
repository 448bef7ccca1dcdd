using System.Collections.Generic;

namespace Common.Service.ServiceModel.CashBarrier
{
    public class GetBagResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// Null unless assigned; nothing here creates an empty sequence.
        /// </summary>
        public IEnumerable<BagsModel> Bags { get; set; }
    }
}
