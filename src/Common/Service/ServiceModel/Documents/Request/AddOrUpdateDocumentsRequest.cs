using ServiceStack;
using Common.Model;
using Common.Service.ServiceModel.Documents.Response;

namespace Common.Service.ServiceModel.Documents.Request
{
    /// <summary>
    /// IReturn types the ServiceStack reply as AddOrUpdateDocumentsResponse, which carries only a
    /// success flag.
    /// </summary>
    public class AddOrUpdateDocumentsRequest : IReturn<AddOrUpdateDocumentsResponse>
    {
        public AddOrUpdateDocumentsRequest(DocumentsModel document, bool isCash)
        {
            DocumentsModel = document;
            IsCash = isCash;
        }

        public DocumentsModel DocumentsModel { get; set; }
        public bool IsCash { get; set; }
    }
}
