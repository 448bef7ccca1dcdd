using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// IReturn makes ServiceStack clients deserialize the reply as GetDocumentXmlResponse.
    /// </summary>
    public class GetDocumentXmlRequest : IReturn<GetDocumentXmlResponse>
    {
        public GetDocumentXmlRequest(long documentId)
        {
            DocumentId = documentId;
        }

        public long DocumentId { get; set; }
    }
}
