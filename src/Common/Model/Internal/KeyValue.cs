namespace Common.Model.Internal
{
    /// <summary>A text shown for an int value, as in a list to choose from.</summary>
    public class KeyValue
    {
        public string Display { get; set; }
        public int Value { get; set; }
    }
}
