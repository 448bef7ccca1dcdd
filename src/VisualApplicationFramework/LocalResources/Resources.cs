namespace VisualApplicationFramework.LocalResources
{
    /// <summary>
    /// Logos of the store chains; each is the blank placeholder image.
    /// </summary>
    public static class Resources
    {
        public static byte[] Logo_Ard_Img => CynerenLabels._Labels.Labels.Default_Img;
        public static byte[] Logo_Cds_Img => CynerenLabels._Labels.Labels.Default_Img;
        public static byte[] Logo_Coop_Img => CynerenLabels._Labels.Labels.Default_Img;
        public static byte[] Logo_Sisa_Img => CynerenLabels._Labels.Labels.Default_Img;
    }
}
