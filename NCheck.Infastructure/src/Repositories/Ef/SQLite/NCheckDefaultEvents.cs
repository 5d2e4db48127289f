namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    /// <summary>
    /// Ids of the two default events of every database, as the repositories link them: a check-in (1)
    /// starts a task instance (nextIndex), a check-out (2) ends it (previousIndex).
    /// </summary>
    public enum NCheckDefaultEvents : long
    {
        CheckIn = 1,
        CheckOut = 2,
    }
}
