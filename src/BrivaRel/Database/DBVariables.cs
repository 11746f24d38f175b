namespace BrivaRel.Database
{
    /// <summary>
    /// SQL Server error numbers the login handling reacts to.
    /// </summary>
    public static class DBVariables
    {
        public const int InvalidDatabaseError = 4060;
        public const int InvalidLoginError = 18456;
        public const int SqlUserHasExpiredError = 18487;
    }
}
