namespace Common.Model.Filter
{
    /// <summary>Gives the filter a list is read with at that moment.</summary>
    public delegate GenericFilter GetFilter();
}
