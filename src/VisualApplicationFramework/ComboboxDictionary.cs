namespace VisualApplicationFramework
{
    /// <summary>Style keys for combo boxes.</summary>
    public enum ComboboxDictionary
    {
        Default
    }
}
