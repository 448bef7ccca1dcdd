namespace StandardHelper.Enum
{
    public enum TicketAutomaticType
    {
        // Meal vouchers are taken by hand; neither the automatic payment nor the paper
        // voucher button goes through a service.
        TicketCard,
        GdoPay,

        // The automatic ticket payment spells GdoPay this way.
        gdotl = GdoPay
    }
}
