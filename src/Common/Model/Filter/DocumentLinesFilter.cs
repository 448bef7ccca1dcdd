namespace Common.Model.Filter
{
    public class DocumentLinesFilter : GenericFilter
    {
        /// <summary>
        /// DocId is the only criterion this filter adds to GenericFilter.
        /// </summary>
        public DocumentLinesFilter(long docId)
        {
            DocId = docId;
        }

        public long DocId { get; set; }
    }
}
