/*
 * Extends User with per-user values the base type lacks: group ids and names, shift names,
 * biometric sample counts, online state, last log time and event, task id and restricted
 * locations. Two constructors, Clone and the two InitInhertedProperties overloads move these
 * values between User and ActiveUserView instances. Clone and the ActiveUserView overload rebuild
 * the group and shift lists element by element, so the two instances never share those lists.
 * Setters of the observable properties call the inherited RaisePropertyChanged, and the name-list
 * setters also announce the comma-joined strings derived from them. CurrentGroupId picks the group
 * that IsInCurrentGroup reads and edits in UserGroupIds, so set it before using that property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NCheck.Core.Util;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model.Custom
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "ActiveUserView")]
    public class ActiveUserView : User
    {
        private List<long> _userGroupIds;
        /// <summary>
        /// Backing fields for the biometric counts; they are written only through their properties,
        /// so each change is announced.
        /// </summary>
        private long faceCount;
        private long fingerCount;
        private long irisCount;
        private List<string> _userGroupNames;
        private List<string> _shiftNames;

        /// <summary>
        /// Default construction seeds UserGroupIds with a single -1 entry, while the User-copy
        /// constructor starts it empty. With CurrentGroupId at 0, IsInCurrentGroup tests for group
        /// id 0 until a caller sets another id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActiveUserView()
        {
            UserGroupIds = new List<long>{-1};
            UserGroupNames = new List<string>();
            ShiftNames = new List<string>();
            AllRestrictedLocations = new List<GeoLocation>();
            CurrentGroupId = 0;
        }

        /// <summary>
        /// Copies the base User values one by one from the given user and gives the view its own
        /// empty lists; counts, online state, last event and task id keep their type defaults.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActiveUserView(User user)
        {
            this.CreatedDate = user.CreatedDate;
            this.CustomerId = user.CustomerId;
            this.EmailAddress = user.EmailAddress;
            this.FirstName = user.FirstName;
            this.LastName = user.LastName;
            this.LoginName = user.LoginName;
            this.UserId = user.UserId;
            this.LongField1 = user.LongField1;
            this.LongField2 = user.LongField2;
            this.LongField3 = user.LongField3;
            this.LongField4 = user.LongField4;
            this.LongField5 = user.LongField5;
            this.ModifiedDate = user.ModifiedDate;
            this.Status = user.Status;
            this.StringField1 = user.StringField1;
            this.StringField2 = user.StringField2;
            this.StringField3 = user.StringField3;
            this.StringField4 = user.StringField4;
            this.StringField5 = user.StringField5;
            this.DisablePassword = user.DisablePassword;
            this.Photo = user.Photo;
            UserGroupIds = new List<long>();
            UserGroupNames = new List<string>();
            ShiftNames = new List<string>();
            AllRestrictedLocations = new List<GeoLocation>();
            CurrentGroupId = 0;
        }

        /// <summary>
        /// Returns an independent copy: scalars and strings are assigned, while UserGroupIds,
        /// UserGroupNames and ShiftNames are rebuilt, so editing the clone's groups (for instance
        /// through IsInCurrentGroup) leaves the source unchanged; all three source lists must be
        /// non-null or the loops throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public ActiveUserView Clone()
        {
            ActiveUserView newUaer = new ActiveUserView();
            newUaer.CreatedDate = this.CreatedDate;
            newUaer.CurrentGroupId = this.CurrentGroupId;
            newUaer.CustomerId = this.CustomerId;
            newUaer.EmailAddress = this.EmailAddress;
            newUaer.FirstName = this.FirstName;
            newUaer.LastName = this.LastName;
            newUaer.LoginName = this.LoginName;
            newUaer.LongField1 = this.LongField1;
            newUaer.LongField2 = this.LongField2;
            newUaer.LongField3 = this.LongField3;
            newUaer.LongField4 = this.LongField4;
            newUaer.LongField5 = this.LongField5;
            newUaer.ModifiedDate = this.ModifiedDate;
            newUaer.Status = this.Status;
            newUaer.StringField1 = this.StringField1;
            newUaer.StringField2 = this.StringField2;
            newUaer.StringField3 = this.StringField3;
            newUaer.StringField4 = this.StringField4;
            newUaer.StringField5 = this.StringField5;
            newUaer.DisablePassword = this.DisablePassword;
            newUaer.IsOnline = this.IsOnline;
            newUaer.LastLogTime = this.LastLogTime;
            // Replacing the list drops the -1 seed from the default constructor, so a source with
            // ids [3, 7] yields a clone holding exactly [3, 7].
            newUaer.UserGroupIds = new List<long>();
            foreach (long i in UserGroupIds)
            {
                newUaer.UserGroupIds.Add(i);
            }
            newUaer.UserGroupNames = new List<string>();
            foreach (string i in UserGroupNames)
            {
                newUaer.UserGroupNames.Add(i);
            }
            newUaer.ShiftNames = new List<string>();
            foreach (string i in ShiftNames)
            {
                newUaer.ShiftNames.Add(i);
            }
            newUaer.UserId = this.UserId;
            newUaer.SystemId = this.SystemId;
            newUaer.Photo = this.Photo;
            newUaer.FaceCount = this.FaceCount;
            newUaer.FingerCount = this.FingerCount;
            newUaer.IrisCount = this.IrisCount;
            // A null list stays null; otherwise the clone gets a new list holding the same
            // GeoLocation elements, so adding or removing locations on one side does not change
            // the other.
            newUaer.AllRestrictedLocations = this.AllRestrictedLocations == null ? null : new List<GeoLocation>(this.AllRestrictedLocations);

            newUaer.LastEventDescrition = this.LastEventDescrition;
            newUaer.TaskId = this.TaskId;
            newUaer.LastEventId = this.LastEventId;
            return newUaer;
        }

        /// <summary>
        /// Overwrites only the base User values on this instance from another user; lists and
        /// view-only values stay as they were. The ActiveUserView overload builds on this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitInhertedProperties(User baseClassInstance)
        {
            this.CreatedDate = baseClassInstance.CreatedDate;
            this.CustomerId = baseClassInstance.CustomerId;
            this.EmailAddress = baseClassInstance.EmailAddress;
            this.FirstName = baseClassInstance.FirstName;
            this.LastName = baseClassInstance.LastName;
            this.CreatedDate = baseClassInstance.CreatedDate;
            this.LoginName = baseClassInstance.LoginName;
            this.LongField1 = baseClassInstance.LongField1;
            this.LongField2 = baseClassInstance.LongField2;
            this.LongField3 = baseClassInstance.LongField3;
            this.LongField4 = baseClassInstance.LongField4;
            this.LongField5 = baseClassInstance.LongField5;
            this.ModifiedDate = baseClassInstance.ModifiedDate;
            this.Photo = baseClassInstance.Photo;
            this.Status = baseClassInstance.Status;
            this.StringField1 = baseClassInstance.StringField1;
            this.StringField2 = baseClassInstance.StringField2;
            this.StringField3 = baseClassInstance.StringField3;
            this.StringField4 = baseClassInstance.StringField4;
            this.StringField5 = baseClassInstance.StringField5;
            this.SystemId = baseClassInstance.SystemId;
            this.UserId = baseClassInstance.UserId;
            this.DisablePassword = baseClassInstance.DisablePassword;	
        }

        /// <summary>
        /// Copies another view onto this one but keeps this instance's list objects instead of
        /// replacing them. FaceCount, FingerCount, IrisCount, AllRestrictedLocations and
        /// CurrentGroupId are not copied by this overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitInhertedProperties(ActiveUserView baseClassInstance)
        {
            // The cast selects the User overload; without it the call would resolve to this same
            // method and recurse endlessly.
            this.InitInhertedProperties((User) baseClassInstance);
            this.IsOnline = baseClassInstance.IsOnline;
            this.LastLogTime = baseClassInstance.LastLogTime;            
            this.LastEventDescrition = baseClassInstance.LastEventDescrition;
            this.TaskId = baseClassInstance.TaskId;
            this.LastEventId = baseClassInstance.LastEventId;
            // Clearing and refilling keeps the same list instances, so any holder of a reference
            // to them sees the new contents; this in-place update raises no change notification,
            // and both this instance's lists and the source's must be non-null.
            this.UserGroupIds.Clear();
            foreach (long i in baseClassInstance.UserGroupIds)
            {
                this.UserGroupIds.Add(i);
            }
            this.UserGroupNames.Clear();
            foreach (string s in baseClassInstance.UserGroupNames)
            {
                this.UserGroupNames.Add(s);
            }
            this.ShiftNames.Clear();
            foreach (string s in baseClassInstance.ShiftNames)
            {
                this.ShiftNames.Add(s);
            }
        }

        /// <summary>
        /// Only assigning a new list raises the notification; in-place edits such as those made by
        /// IsInCurrentGroup do not.
        /// </summary>
        [DataMember]
        public List<long> UserGroupIds
        {
            get { return _userGroupIds; }
            set 
            { 
                _userGroupIds = value;
                RaisePropertyChanged("UserGroupIds");
            }
        }

        [DataMember]
        public long FaceCount
        {
            get { return faceCount; }
            set 
            { 
                faceCount = value; 
                RaisePropertyChanged("FaceCount");
            }
        }

        [DataMember]
        public long FingerCount
        {
            get { return fingerCount; }
            set
            {
                fingerCount = value; 
                RaisePropertyChanged("FingerCount");
            }
    }

        [DataMember]
        public long IrisCount
        {
            get { return irisCount; }
            set
            {
                irisCount = value; 
                RaisePropertyChanged("IrisCount");
            }
        }

        [DataMember]
        public List<string> UserGroupNames 
        {
            get { return _userGroupNames; }
            set 
            {
                // Also announces UserGroupsString, because that string is recomputed from this
                // list on every read.
                _userGroupNames = value;
                RaisePropertyChanged("UserGroupNames");
                RaisePropertyChanged("UserGroupsString");
            } 
        }

        [DataMember]
        public List<string> ShiftNames
        {
            get { return _shiftNames; }
            set
            {
                _shiftNames = value;
                // Also announces ShiftString, which is derived from this list in the same way.
                RaisePropertyChanged("ShiftNames");
                RaisePropertyChanged("ShiftString");
            }
        }

        /// <summary>
        /// Joins the group names with commas on each read: ["Day", "Night"] gives "Day,Night", an
        /// empty list gives an empty string, and a null list throws.
        /// </summary>
        public string UserGroupsString
        {
            get { return string.Join(",", UserGroupNames.ToArray()); }
        }

        public string ShiftString
        {
            get { return string.Join(",", ShiftNames.ToArray()); }
        }

        [DataMember]
        public long LastEventId
        {
            get;
            set;
        }

        [DataMember]
        public long TaskId
        {
            get;
            set;
        }

        [DataMember]
        public String LastEventDescrition
        {
            get;
            set;
        }

        [DataMember]
        public DateTime LastLogTime
        {
            get;
            set;
        }

        /// <summary>
        /// The DataMember attribute sits on the private backing field, not on IsOnline, so the
        /// serialized member is the field under its own name.
        /// </summary>
        [DataMember]
        private bool _isOnline;
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                _isOnline = value;
                RaisePropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Group id that IsInCurrentGroup works against; its setter raises no notification, so
        /// IsInCurrentGroup is not re-announced when this changes.
        /// </summary>
        private long _currentGroupId;
        public long CurrentGroupId
        {
            get { return _currentGroupId; }
            set { _currentGroupId = value; }
        }

        /// <summary>
        /// Reads or edits membership of CurrentGroupId by changing UserGroupIds in place. Example:
        /// ids [2, 5] with CurrentGroupId 5 read true; setting false leaves [2]; setting true again
        /// appends 5 only when it is absent, so no duplicate is added.
        /// </summary>
        public bool IsInCurrentGroup
        {
            get 
            {
                return this.UserGroupIds.Contains(CurrentGroupId);
            }
            set
            {
                if (value)
                {
                    if (!this.UserGroupIds.Contains(CurrentGroupId))
                    {
                        this.UserGroupIds.Add(CurrentGroupId);
                    }
                }
                else
                {
                    // List.Remove deletes only the first matching entry and does nothing when the
                    // id is absent.
                    this.UserGroupIds.Remove(CurrentGroupId);
                }
                RaisePropertyChanged("IsInCurrentGroup");
            }
        }

        private List<GeoLocation> allRestrictedLocations;
        [DataMember]
        public List<GeoLocation> AllRestrictedLocations
        {
            get { return allRestrictedLocations; }
            set 
            { 
                allRestrictedLocations = value; 
                RaisePropertyChanged("AllRestrictedLocations");
            }
        }
    }
}
