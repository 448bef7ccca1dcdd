namespace Common.Service.ServiceModel.Documents
{
    public class GetDocumentXmlResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// MessageCode and Xml are plain strings, null unless assigned.
        /// </summary>
        public string MessageCode { get; set; }
        public string Xml { get; set; }
    }
}
