using StandardHelper.Enum;

namespace StandardHelper.Models.Internal
{
    /// <summary>What the update checker is told about an installed program.</summary>
    public class ServiceUpdateModel
    {
        public string Directory { get; set; }
        public CynerenAppType CynerenAppType { get; set; }
        public int Version { get; set; }
    }
}
