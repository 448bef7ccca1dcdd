namespace Common.Enum
{
    /// <summary>
    /// Members are numbered from 0 (Normal 0, Variant 1); reordering changes each member's number.
    /// </summary>
    public enum ItemsType
    {
        Normal,
        Variant
    }
}
