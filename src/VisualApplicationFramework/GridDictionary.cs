namespace VisualApplicationFramework
{
    /// <summary>Style keys for grids.</summary>
    public enum GridDictionary
    {
        Grid
    }
}
