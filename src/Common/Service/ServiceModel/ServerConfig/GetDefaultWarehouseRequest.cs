using ServiceStack;

namespace Common.Service.ServiceModel.ServerConfig
{
    /// <summary>
    /// Carries no data; IReturn alone ties it to GetDefaultWarehouseResponse.
    /// </summary>
    public class GetDefaultWarehouseRequest : IReturn<GetDefaultWarehouseResponse>
    {
    }
}
