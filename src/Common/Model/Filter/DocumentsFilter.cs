using System;
using Common.Enum;

namespace Common.Model.Filter
{
    public class DocumentsFilter : GenericFilter
    {
        /// <summary>
        /// All is inherited from GenericFilter, and the constructor sets it with the rest.
        /// </summary>
        public DocumentsFilter(bool withLine, DocumentType documentType, bool confirmed, bool all)
        {
            WithLine = withLine;
            DocumentType = documentType;
            Confirmed = confirmed;
            All = all;
        }

        public DocumentType DocumentType { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public long? NumerationID { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public bool Confirmed { get; set; }
        /// <summary>Read the documents with their lines.</summary>
        public bool WithLine { get; set; }
    }
}
