namespace StandardHelper.Enum
{
    public enum CeDiType
    {
        /// <summary>
        /// None is 0, so a field left unset reads as None.
        /// </summary>
        None,
        Ard,
        Cds,
        Coop,
        Sisa
    }
}
