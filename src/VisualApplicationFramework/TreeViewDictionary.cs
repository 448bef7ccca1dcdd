namespace VisualApplicationFramework
{
    /// <summary>Style keys for tree views.</summary>
    public enum TreeViewDictionary
    {
        General_Simple
    }
}
