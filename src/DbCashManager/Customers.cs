namespace DbCashManager
{
    /// <summary>A customer; dates are ticks, gender and code type their enum numbers.</summary>
    public partial class Customers
    {
        public long ID { get; set; }
        public string Customer { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string Tel { get; set; }
        public string Cell { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string WebSite { get; set; }
        public string Bank { get; set; }
        public string IBAN { get; set; }
        public string FiscalCode { get; set; }
        public string VatNumber { get; set; }
        /// <summary>
        /// CustomerModel calls this CodeSdi.
        /// </summary>
        public string SdiCode { get; set; }
        public string CodeToShow { get; set; }
        public int? CodeType { get; set; }
        public string ExternalID { get; set; }
        public long? BirthDate { get; set; }
        /// <summary>
        /// Named Gender in CustomerModel. It holds a Genders number, Male 0 and Female 1.
        /// </summary>
        public int? Genders { get; set; }
        public int? Points { get; set; }
        /// <summary>
        /// Key of PriceGroups; when it is null, the navigation is null too.
        /// </summary>
        public long? PriceGroup { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Unlike BirthDate, these dates are not nullable, so 0 is the tick value if unset.
        /// </summary>
        public long CreationDate { get; set; }
        public string UpdateBy { get; set; }
        public long UpdateDate { get; set; }

        public virtual PriceGroups PriceGroups { get; set; }
    }
}
