namespace StandardHelper.Enum
{
    /// <summary>Kind of a cash operation, stored as a number in CashOperations.OperationType.</summary>
    public enum CashOperationType
    {
        OpenCash,
        Sell,
        Refund,
        Element,
        Withdrawal,
        Deposit,
        Transfer,
        Check,

        // The cash report spells these this way.
        Sale = Sell,
        Transfert = Transfer
    }
}
