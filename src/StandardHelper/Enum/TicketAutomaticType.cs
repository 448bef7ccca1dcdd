namespace StandardHelper.Enum
{
    public enum TicketAutomaticType
    {
        TicketCard,
        GdoPay,

        // The automatic ticket payment spells GdoPay this way.
        gdotl = GdoPay
    }
}
