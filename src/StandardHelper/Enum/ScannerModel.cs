namespace StandardHelper.Enum
{
    public enum ScannerModel
    {
        /// <summary>
        /// None is 0, so an unset scanner model reads as None.
        /// </summary>
        None,
        BarcodeDatalogicMagellan3100VSI,
        BarcodeDatalogicMagellan3120VSI
    }
}
