namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Names of the user columns a member list can be filtered on (UserGroupRepository); each is the
    /// column's own name.
    /// </summary>
    public static class TrxDbTable
    {
        /// <summary>
        /// Each value equals its constant's name, so nameof and the constant give the same text,
        /// and a new column should follow the same rule. The numbered fields run from 1 to 5 for
        /// both the string and the long columns.
        /// </summary>
        public const string CreatedDate = "CreatedDate";
        public const string CustomerId = "CustomerId";
        public const string Email = "Email";
        public const string Name = "Name";
        public const string FirstName = "FirstName";
        public const string LastName = "LastName";
        public const string UserId = "UserId";
        public const string LoginName = "LoginName";
        public const string ModifiedDate = "ModifiedDate";
        public const string Status = "Status";
        public const string SystemId = "SystemId";
        public const string StringField1 = "StringField1";
        public const string StringField2 = "StringField2";
        public const string StringField3 = "StringField3";
        public const string StringField4 = "StringField4";
        public const string StringField5 = "StringField5";
        public const string DisablePassword = "DisablePassword";
        public const string LongField1 = "LongField1";
        public const string LongField2 = "LongField2";
        public const string LongField3 = "LongField3";
        public const string LongField4 = "LongField4";
        public const string LongField5 = "LongField5";
    }
}
