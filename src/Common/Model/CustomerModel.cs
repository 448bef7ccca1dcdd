using System;
using Common.Enum;

namespace Common.Model
{
    public class CustomerModel : Models
    {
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
        /// The Customers table calls this column SdiCode.
        /// </summary>
        public string CodeSdi { get; set; }
        public string CodeToShow { get; set; }
        /// <summary>
        /// Customers holds the enum number as int?.
        /// </summary>
        public CustomerCodeType? CodeType { get; set; }
        public string ExternalID { get; set; }
        /// <summary>
        /// Customers keeps this as ticks in a nullable long.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        /// <summary>
        /// Named Genders in Customers, which holds the number as int?.
        /// </summary>
        public Genders? Gender { get; set; }
        public int? Points { get; set; }
        /// <summary>Price group of the customer in the till's database.</summary>
        public long? _PriceGroupidLocal { get; set; }
        /// <summary>Name of that price group.</summary>
        public string _PriceGroupLocal { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Not nullable, unlike BirthDate, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime CreationDate { get; set; }
        public string UpdateBy { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
