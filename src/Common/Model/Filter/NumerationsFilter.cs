using Common.Enum;

namespace Common.Model.Filter
{
    public class NumerationsFilter : GenericFilter
    {
        public NumerationsFilter(NumerationType numerationType)
        {
            NumerationType = numerationType;
        }

        public NumerationType NumerationType { get; set; }
        /// <summary>Numerations of the documents of the cash operations.</summary>
        public bool CashOperation { get; set; }
        /// <summary>
        /// CashOperation and Closed are not constructor arguments, so both stay false unless set.
        /// </summary>
        public bool Closed { get; set; }
    }
}
