namespace DbCashManager
{
    /// <summary>An item of a group of items.</summary>
    public partial class GroupLines
    {
        public long ID { get; set; }
        public long GroupsID { get; set; }
        public long? ItemID { get; set; }
    }
}
