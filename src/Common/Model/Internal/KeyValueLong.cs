namespace Common.Model.Internal
{
    /// <summary>A text shown for a long value, as in a list to choose from.</summary>
    public class KeyValueLong
    {
        public string Display { get; set; }
        public long Value { get; set; }
    }
}
