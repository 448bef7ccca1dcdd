namespace Common.Service.ServiceModel.File
{
    public class SendFileResponse
    {
        /// <summary>
        /// Only a success flag comes back, with no path or message.
        /// </summary>
        public bool Result { get; set; }
    }
}
