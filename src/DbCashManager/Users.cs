namespace DbCashManager
{
    /// <summary>An operator of the till.</summary>
    public partial class Users
    {
        public long ID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Cell { get; set; }
        public string Email { get; set; }
        public string Info { get; set; }
        /// <summary>
        /// Ticks in a long, while UserModel holds a DateTime.
        /// </summary>
        public long UpdateDate { get; set; }
        public int UserLevel { get; set; }
        public double? MaxDiscountOperator { get; set; }
        public double? MaxIncrementOperator { get; set; }
        /// <summary>
        /// Nullable here but not in UserModel, so a null needs a value on the way across.
        /// </summary>
        public int? CashPriviledges { get; set; }
    }
}
