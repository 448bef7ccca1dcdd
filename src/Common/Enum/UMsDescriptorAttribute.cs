using System;

namespace Common.Enum
{
    /// <summary>Describes a unit of measure.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UMsDescriptorAttribute : Attribute
    {
        public UMsDescriptorAttribute(bool isBalanceWeight)
        {
            IsBalanceWeight = isBalanceWeight;
        }

        /// <summary>The quantity is a weight from the scale: it keeps three decimals and counts as one item.</summary>
        public bool IsBalanceWeight { get; set; }
    }
}
