namespace Common.Model
{
    /// <summary>An item of the catalogue.</summary>
    public class ItemModel
    {
    }
}
