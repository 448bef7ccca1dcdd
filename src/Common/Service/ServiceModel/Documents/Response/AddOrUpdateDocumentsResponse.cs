namespace Common.Service.ServiceModel.Documents.Response
{
    public class AddOrUpdateDocumentsResponse
    {
        /// <summary>
        /// Only a success flag comes back, with no ID or message.
        /// </summary>
        public bool Result { get; set; }
    }
}
