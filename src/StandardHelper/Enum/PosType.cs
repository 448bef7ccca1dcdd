namespace StandardHelper.Enum
{
    public enum PosType
    {
        Protocol7A_REC__TECNOBOX__ICS2000__NEXI,
        GLOBALPAY,

        // The start-up check spells the same terminals these ways.
        POSTel_IP = Protocol7A_REC__TECNOBOX__ICS2000__NEXI,
        GdoPay = GLOBALPAY
    }
}
