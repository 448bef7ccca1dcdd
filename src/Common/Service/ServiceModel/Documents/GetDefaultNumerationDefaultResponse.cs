using Common.Enum;
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetDefaultNumerationDefaultResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// NumerationsModel stays null unless assigned, so read it together with Result.
        /// </summary>
        public NumerationsModel NumerationsModel { get; set; }
        public DocumentType DocumentType { get; set; }
        public NumerationType NumerationType { get; set; }
    }
}
