namespace Common.Model.Filter
{
    public class ItemsCashFilter : GenericFilter
    {
        public ItemsCashFilter(bool onlyActive, bool all)
        {
            OnlyActive = onlyActive;
            All = all;
        }

        public bool OnlyActive { get; set; }
        public string Description { get; set; }
        public string ItemCode { get; set; }
        /// <summary>
        /// Not a constructor argument and not nullable, so it stays 0 unless set.
        /// </summary>
        public long PriceGroupID { get; set; }
    }
}
