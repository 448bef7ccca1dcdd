namespace Common.Enum
{
    /// <summary>
    /// Members are numbered from 0 (Active 0, Blocked 1); reordering changes each member's number.
    /// </summary>
    public enum ItemsState
    {
        Active,
        Blocked
    }
}
