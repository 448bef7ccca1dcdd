namespace Common.Service.ServiceModel.FidelityPromoShop
{
    /// <summary>The answer of the PromoShop loyalty service; esito is "OK" when it accepted the call.</summary>
    public class FidelityETXPromoShopResponse
    {
        public string esito { get; set; }
        public double saldo_cliente { get; set; }
    }
}
