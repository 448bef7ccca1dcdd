using System;

namespace Common.Model
{
    /// <summary>Time of day in which a promotion applies.</summary>
    [Serializable]
    public class ValidityPeriodsInterval
    {
        public TimeSpan FromTime { get; set; }
        public TimeSpan ToTime { get; set; }
    }
}
