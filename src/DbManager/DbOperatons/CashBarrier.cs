namespace DbManager.DbOperatons
{
    /// <summary>A till known to the central database (ID is the till's CashID).</summary>
    public class CashBarrier
    {
        public long ID { get; set; }
        /// <summary>The warehouse the till sells from.</summary>
        public long Warehouse { get; set; }
    }
}
