namespace StandardHelper.Enum
{
    /// <summary>Kind of program the update checker keeps up to date.</summary>
    public enum CynerenAppType
    {
        Cash
    }
}
