namespace Common.Model.Filter
{
    public class CustomersFilter : GenericFilter
    {
        public CustomersFilter(string customer, string codeToShow, bool onlyActive, bool all)
        {
            Customer = customer;
            CodeToShow = codeToShow;
            OnlyActive = onlyActive;
            // All is inherited from GenericFilter and set here with the other criteria.
            All = all;
        }

        /// <summary>Text the customer's name contains.</summary>
        public string Customer { get; set; }
        public string CodeToShow { get; set; }
        public bool OnlyActive { get; set; }
    }
}
