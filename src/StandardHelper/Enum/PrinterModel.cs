namespace StandardHelper.Enum
{
    public enum PrinterModel
    {
        /// <summary>
        /// None is 0, so an unset model reads as None.
        /// </summary>
        None,
        RT,
        TSP_POS_100iii
    }
}
