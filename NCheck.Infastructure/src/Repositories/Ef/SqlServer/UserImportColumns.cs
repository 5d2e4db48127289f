namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Column positions of a user import line (comma separated, after the header line), in the order
    /// the SQLite twin of ImportUsers reads them.
    /// </summary>
    public enum UserImportColumns
    {
        FirstName = 0,
        LastName = 1,
        LoginName = 2,
        SubscriberId = 3,
        Email = 4,
        WebPassword = 5
    }
}
