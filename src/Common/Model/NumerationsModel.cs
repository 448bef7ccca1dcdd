namespace Common.Model
{
    /// <summary>A numbering of documents, with the number it has reached.</summary>
    public class NumerationsModel : Models
    {
        public string Name { get; set; }
        public string Prefix { get; set; }
        public long Number { get; set; }

        /// <summary>The code of the document that takes the current number.</summary>
        public string GetNumerationCode()
        {
            return $"{Prefix}{Number}";
        }
    }
}
