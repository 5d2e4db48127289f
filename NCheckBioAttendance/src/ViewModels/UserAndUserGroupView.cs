/*
 * Wraps either a user or a user group so both can sit in one selectable list; IsUser tells which
 * one is set, and Name gives the display text.
 */
using NCheck.Core.Model;

namespace NCheckBioAttendance.ViewModels
{
    public class UserAndUserGroupView
    {
        private bool _isUser;
        public bool IsUser
        {
            get { return _isUser; }
            set { _isUser = value; }
        }

        private User _user;
        public User User
        {
            get { return _user; }
            set { _user = value; }
        }

        private UserGroup _userGroup;
        public UserGroup UserGroup
        {
            get { return _userGroup; }
            set { _userGroup = value; }
        }

        /// <summary>
        /// A user shows as first name, last name and login in brackets.
        /// </summary>
        public string Name
        {
            get
            {
                return IsUser ? string.Format("{0} {1} [{2}]", User.FirstName, User.LastName, User.LoginName) : UserGroup.Name;
            }
        }

    }
}
