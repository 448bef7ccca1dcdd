namespace Common.Helper
{
    /// <summary>Start-up of the batch extensions of Entity Framework (Z.EntityFramework.Extensions).</summary>
    public static class ZZZHelper
    {
        /// <summary>
        /// Called once at start, before the first query. The stand-in for the library in stubs/
        /// runs on plain EF6 and needs neither a license nor a context factory, so there is
        /// nothing to set.
        /// </summary>
        public static void InitZZZ()
        {
        }
    }
}
