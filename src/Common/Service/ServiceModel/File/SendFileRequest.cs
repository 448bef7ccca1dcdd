using ServiceStack;

namespace Common.Service.ServiceModel.File
{
    /// <summary>
    /// The whole file travels in Data, so its size sets the size of the request.
    /// </summary>
    public class SendFileRequest : IReturn<SendFileResponse>
    {
        public SendFileRequest(string directory, string fileName, byte[] data)
        {
            Directory = directory;
            FileName = fileName;
            Data = data;
        }

        public string Directory { get; set; }
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}
