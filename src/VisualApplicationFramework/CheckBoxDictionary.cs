namespace VisualApplicationFramework
{
    /// <summary>Style keys for check boxes.</summary>
    public enum CheckBoxDictionary
    {
        Normal
    }
}
