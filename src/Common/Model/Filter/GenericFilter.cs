namespace Common.Model.Filter
{
    /// <summary>What a list asks for: one page of rows, or all of them.</summary>
    public class GenericFilter
    {
        public bool All { get; set; }
        public int ItemsPerPage { get; set; }
        /// <summary>Page to read, counted from 0.</summary>
        public int CurrentPage { get; set; }
    }
}
