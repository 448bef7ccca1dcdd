// Stand-in for the encrypted channel of the central server's client (CR_ClientManagerService):
// the server is not reachable, so every request gets an empty response of its own type, which
// the till reads as a failed call (Result false, no models).
using ServiceStack;

namespace CR_ClientManagerService
{
    public class EncryptedServiceClient
    {
        public TResponse Post<TResponse>(IReturn<TResponse> request) where TResponse : new()
        {
            return new TResponse();
        }
    }
}
