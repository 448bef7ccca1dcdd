using System.Collections.Generic;
using Common.Model;

namespace Common.Service.ServiceModel.Documents.Response
{
    public class GetDocumentsResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// Null unless assigned; nothing here creates an empty sequence.
        /// </summary>
        public IEnumerable<DocumentsModel> DocumentsModels { get; set; }
    }
}
