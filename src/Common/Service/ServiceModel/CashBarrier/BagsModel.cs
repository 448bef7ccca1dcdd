namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>A line of a bag weighed on a scale: the PLU it was weighed under and its price.</summary>
    public class BagsModel
    {
        public int Plu { get; set; }
        public double Price { get; set; }
    }
}
