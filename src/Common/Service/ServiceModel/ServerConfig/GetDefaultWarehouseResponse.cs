namespace Common.Service.ServiceModel.ServerConfig
{
    public class GetDefaultWarehouseResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// Nullable, so an unset ID is null rather than 0.
        /// </summary>
        public long? WarehouseID { get; set; }
    }
}
