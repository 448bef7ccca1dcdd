namespace StandardHelper.Enum
{
    /// <summary>Serial parity, with the values of System.IO.Ports.Parity.</summary>
    public enum Parity
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }
}
