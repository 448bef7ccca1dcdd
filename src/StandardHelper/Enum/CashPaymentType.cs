namespace StandardHelper.Enum
{
    /// <summary>
    /// AutomaticTender_CashPaymentType stores the number, and its default "0" is Cash.
    /// </summary>
    public enum CashPaymentType
    {
        Cash,
        Credito,
        Coupon,
        Fidelity,
        Ticket,
        Credits
    }
}
