namespace VisualApplicationFramework
{
    /// <summary>A text shown for a number, as in a list to choose from (see CiD.GetSourceEnum).</summary>
    public class KeyValue
    {
        public string Display { get; set; }
        public int Value { get; set; }
    }
}
