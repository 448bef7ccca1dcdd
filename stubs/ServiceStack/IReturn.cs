// Stand-in for ServiceStack.Interfaces (not served by NuGet): the mark a request carries to name
// its response, so that a client's Post(request) returns that response's type.
namespace ServiceStack
{
    public interface IReturn<TResponse>
    {
    }
}
