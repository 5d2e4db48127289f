namespace NCheckBioAttendance.Util
{
    /// <summary>
    /// Sort property names the user lists are requested with (GetAttachedUsersToUserGroups).
    /// </summary>
    public static class SortField
    {
        public const string Name = "Name";
    }
}
