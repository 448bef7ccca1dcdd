using System;
using Common.Enum;
using StandardHelper.Enum;

namespace Common.Model
{
    /// <summary>An operator of the till.</summary>
    public class UserModel : Models
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Cell { get; set; }
        public string Email { get; set; }
        public string Info { get; set; }
        public DateTime UpdateDate { get; set; }
        public UserLevel UserLevel { get; set; }
        public double? MaxDiscountOperator { get; set; }
        public double? MaxIncrementOperator { get; set; }
        public CashPriviledge CashPriviledges { get; set; }

        public bool HasCashPermission(CashPriviledge cashPriviledge)
        {
            // True only when every requested flag is set. With privileges 6 (0110), asking 2 is
            // true and asking 3 is false; asking 0 is always true.
            return (CashPriviledges & cashPriviledge) == cashPriviledge;
        }
    }
}
