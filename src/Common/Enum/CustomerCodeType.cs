namespace Common.Enum
{
    /// <summary>Kind of the code a customer shows at the till.</summary>
    public enum CustomerCodeType
    {
        Fidelity
    }
}
