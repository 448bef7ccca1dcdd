using ServiceStack;
using Common.Model.Filter;
using Common.Service.ServiceModel.Documents.Response;

namespace Common.Service.ServiceModel.Documents.Request
{
    /// <summary>
    /// IReturn types the ServiceStack reply, and the whole filter goes with the request.
    /// </summary>
    public class GetDocumentsRequest : IReturn<GetDocumentsResponse>
    {
        public GetDocumentsRequest(DocumentsFilter filter)
        {
            Filter = filter;
        }

        public DocumentsFilter Filter { get; set; }
    }
}
