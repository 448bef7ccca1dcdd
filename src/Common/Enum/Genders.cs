namespace Common.Enum
{
    /// <summary>
    /// Customers stores these as numbers, Male 0 and Female 1, so keep the order.
    /// </summary>
    public enum Genders
    {
        Male,
        Female
    }
}
