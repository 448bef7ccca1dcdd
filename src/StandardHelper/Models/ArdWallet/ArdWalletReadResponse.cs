using System;
using System.Collections.Generic;

namespace StandardHelper.Models.ArdWallet
{
    /// <summary>The answer to the reading of an ArdWallet card.</summary>
    public class ArdWalletReadResponse
    {
        /// <summary>The error of a failed reading.</summary>
        public Exception Ex { get; set; }
        /// <summary>True for an active card.</summary>
        public bool status { get; set; }
        /// <summary>The card holder's name.</summary>
        public string name { get; set; }
        public List<ArdWalletCoupon> coupons { get; set; }
    }
}
