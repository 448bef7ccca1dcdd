namespace VisualApplicationFramework
{
    /// <summary>Style keys for tree view items.</summary>
    public enum TreeViewItemDictionary
    {
        TreeViewItemClasic
    }
}
