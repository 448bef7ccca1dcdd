namespace Common.Enum
{
    /// <summary>
    /// Rank of an operator, stored as a number in Users.UserLevel; a higher level passes every
    /// check of a lower one. 0 is a plain operator with no rank.
    /// </summary>
    public enum UserLevel
    {
        Supervisor = 1,
        BackOfficeRestricted = 2,
        Director = 3,
        Admin = 4,
        Company = 5,
        GroupAdmin = 6,
        ConfiguratoreSoftware = 7
    }
}
