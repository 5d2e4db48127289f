/*
 * Defines plain entity classes for Entity Framework's DbContext API: a link between a task and a
 * user group, a per-customer UI configuration row, and a user record with its related collections.
 * Each class only stores values in backing fields through get/set properties, with no validation
 * or derived values. Scalar id properties such as TaskId, UserGroupId and CustomerId sit beside
 * virtual navigation properties for the same relations. This lets Entity Framework populate the
 * objects and, when proxies are enabled, load related rows the first time a navigation property is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
/// <summary>
/// Links one task to one user group through TaskId and UserGroupId, has its own TaskToUserId value,
/// and carries optional schedule and time-window data. The class ties none of these values
/// together: timeRestricted, startTime and endTime are set independently, and either time may be
/// null.
/// </summary>
public class TaskToUserGroup
{
	private long taskId;
	private long userGroupId;
	private long taskToUserId;
	/// <summary>
	/// Nullable, so a missing flag (null) is stored and read back as different from zero.
	/// </summary>
	private long? sheduleFlag;
	private string sheduleString;
	private bool timeRestrictedValue;
	private DateTime? startTimeValue;
	private DateTime? endTimeValue;
	private Task task;
	private UserGroup userGroup;

	public long TaskId
	{
		get
		{
			return this.taskId;
		}
		set
		{
			this.taskId = value;
		}
	}
	public long UserGroupId
	{
		get
		{
			return this.userGroupId;
		}
		set
		{
			this.userGroupId = value;
		}
	}
	public long TaskToUserId
	{
		get
		{
			return this.taskToUserId;
		}
		set
		{
			this.taskToUserId = value;
		}
	}
	public long? SheduleFlag
	{
		get
		{
			return this.sheduleFlag;
		}
		set
		{
			this.sheduleFlag = value;
		}
	}
	public string SheduleString
	{
		get
		{
			return this.sheduleString;
		}
		set
		{
			this.sheduleString = value;
		}
	}
	/// <summary>
	/// Under Entity Framework's default conventions a property's name becomes its column name, so
	/// renaming these lower-case properties can change the mapped column unless a mapping elsewhere
	/// overrides it.
	/// </summary>
	public bool timeRestricted
	{
		get
		{
			return this.timeRestrictedValue;
		}
		set
		{
			this.timeRestrictedValue = value;
		}
	}
	public DateTime? startTime
	{
		get
		{
			return this.startTimeValue;
		}
		set
		{
			this.startTimeValue = value;
		}
	}
	public DateTime? endTime
	{
		get
		{
			return this.endTimeValue;
		}
		set
		{
			this.endTimeValue = value;
		}
	}
	/// <summary>
	/// Virtual so Entity Framework can override it in a runtime proxy for lazy loading. It
	/// describes the same relation as TaskId, so setting one without the other can leave them
	/// pointing at different tasks until the context reconciles them.
	/// </summary>
	public virtual Task Task
	{
		get
		{
			return this.task;
		}
		set
		{
			this.task = value;
		}
	}
	public virtual UserGroup UserGroup
	{
		get
		{
			return this.userGroup;
		}
		set
		{
			this.userGroup = value;
		}
	}

	public TaskToUserGroup()
	{
	}
}


/// <summary>
/// Holds one configuration string per row, keyed by UiSettingsId and tied to a customer through
/// CustomerId and the Customer navigation. UserRole is a plain long rather than a navigation, so no
/// related entity is loaded for it.
/// </summary>
public class UiSetting
{
	private long uiSettingsId;
	private long userRole;
	/// <summary>
	/// Stored as opaque text; nothing in this class parses or checks its contents.
	/// </summary>
	private string configString;
	private long customerId;
	private Customer customer;

	public long UiSettingsId
	{
		get
		{
			return this.uiSettingsId;
		}
		set
		{
			this.uiSettingsId = value;
		}
	}
	public long UserRole
	{
		get
		{
			return this.userRole;
		}
		set
		{
			this.userRole = value;
		}
	}
	public string ConfigString
	{
		get
		{
			return this.configString;
		}
		set
		{
			this.configString = value;
		}
	}
	public long CustomerId
	{
		get
		{
			return this.customerId;
		}
		set
		{
			this.customerId = value;
		}
	}
	public virtual Customer Customer
	{
		get
		{
			return this.customer;
		}
		set
		{
			this.customer = value;
		}
	}

	public UiSetting()
	{
	}
}


/// <summary>
/// Holds a user's identity and profile values within one customer, five string slots and five
/// nullable long slots, and seven navigation collections of related records.
/// </summary>
public class User
{
	private long customerId;
	private long userId;
	private string systemId;
	private string loginName;
	private string firstName;
	private string lastName;
	private string email;
	/// <summary>
	/// The getter returns the same array reference that was stored, so changing the returned bytes
	/// changes this entity's data in place.
	/// </summary>
	private byte[] photo;
	private long? status;
	/// <summary>
	/// Not nullable: a user whose date was never set holds DateTime.MinValue, whereas ModifiedDate
	/// uses null to mean "not set".
	/// </summary>
	private DateTime createdDate;
	private DateTime? modifiedDate;
	private string stringField1;
	private string stringField2;
	private string stringField3;
	private string stringField4;
	private string stringField5;
	private long? longField1;
	private long? longField2;
	private long? longField3;
	private long? longField4;
	private long? longField5;
	/// <summary>
	/// Three states are possible here: true, false, and null when no value was recorded.
	/// </summary>
	private bool? disablePassword;
	private Customer customer;
	private ICollection<EventLog> eventLogs;
	private ICollection<IdentificationRecord> identificationRecords;
	private ICollection<UserToDevice> userToDevices;
	private ICollection<UserToUserGroup> userToUserGroups;
	private ICollection<GeoLocationToUser> geoLocationToUsers;
	private ICollection<ReportShedule> reportShedules;
	private ICollection<ScheduleItem> scheduleItems;

	public long CustomerId
	{
		get
		{
			return this.customerId;
		}
		set
		{
			this.customerId = value;
		}
	}
	public long UserId
	{
		get
		{
			return this.userId;
		}
		set
		{
			this.userId = value;
		}
	}
	public string SystemId
	{
		get
		{
			return this.systemId;
		}
		set
		{
			this.systemId = value;
		}
	}
	public string LoginName
	{
		get
		{
			return this.loginName;
		}
		set
		{
			this.loginName = value;
		}
	}
	public string FirstName
	{
		get
		{
			return this.firstName;
		}
		set
		{
			this.firstName = value;
		}
	}
	public string LastName
	{
		get
		{
			return this.lastName;
		}
		set
		{
			this.lastName = value;
		}
	}
	public string Email
	{
		get
		{
			return this.email;
		}
		set
		{
			this.email = value;
		}
	}
	public byte[] Photo
	{
		get
		{
			return this.photo;
		}
		set
		{
			this.photo = value;
		}
	}
	public long? Status
	{
		get
		{
			return this.status;
		}
		set
		{
			this.status = value;
		}
	}
	public DateTime CreatedDate
	{
		get
		{
			return this.createdDate;
		}
		set
		{
			this.createdDate = value;
		}
	}
	public DateTime? ModifiedDate
	{
		get
		{
			return this.modifiedDate;
		}
		set
		{
			this.modifiedDate = value;
		}
	}
	public string StringField1
	{
		get
		{
			return this.stringField1;
		}
		set
		{
			this.stringField1 = value;
		}
	}
	public string StringField2
	{
		get
		{
			return this.stringField2;
		}
		set
		{
			this.stringField2 = value;
		}
	}
	public string StringField3
	{
		get
		{
			return this.stringField3;
		}
		set
		{
			this.stringField3 = value;
		}
	}
	public string StringField4
	{
		get
		{
			return this.stringField4;
		}
		set
		{
			this.stringField4 = value;
		}
	}
	public string StringField5
	{
		get
		{
			return this.stringField5;
		}
		set
		{
			this.stringField5 = value;
		}
	}
	public long? LongField1
	{
		get
		{
			return this.longField1;
		}
		set
		{
			this.longField1 = value;
		}
	}
	public long? LongField2
	{
		get
		{
			return this.longField2;
		}
		set
		{
			this.longField2 = value;
		}
	}
	public long? LongField3
	{
		get
		{
			return this.longField3;
		}
		set
		{
			this.longField3 = value;
		}
	}
	public long? LongField4
	{
		get
		{
			return this.longField4;
		}
		set
		{
			this.longField4 = value;
		}
	}
	public long? LongField5
	{
		get
		{
			return this.longField5;
		}
		set
		{
			this.longField5 = value;
		}
	}
	public bool? DisablePassword
	{
		get
		{
			return this.disablePassword;
		}
		set
		{
			this.disablePassword = value;
		}
	}
	/// <summary>
	/// Virtual for lazy-loading proxies; it refers to the same customer as CustomerId, so the two
	/// should agree.
	/// </summary>
	public virtual Customer Customer
	{
		get
		{
			return this.customer;
		}
		set
		{
			this.customer = value;
		}
	}
	public virtual ICollection<EventLog> EventLogs
	{
		get
		{
			return this.eventLogs;
		}
		set
		{
			this.eventLogs = value;
		}
	}
	public virtual ICollection<IdentificationRecord> IdentificationRecords
	{
		get
		{
			return this.identificationRecords;
		}
		set
		{
			this.identificationRecords = value;
		}
	}
	public virtual ICollection<UserToDevice> UserToDevices
	{
		get
		{
			return this.userToDevices;
		}
		set
		{
			this.userToDevices = value;
		}
	}
	public virtual ICollection<UserToUserGroup> UserToUserGroups
	{
		get
		{
			return this.userToUserGroups;
		}
		set
		{
			this.userToUserGroups = value;
		}
	}
	public virtual ICollection<GeoLocationToUser> GeoLocationToUsers
	{
		get
		{
			return this.geoLocationToUsers;
		}
		set
		{
			this.geoLocationToUsers = value;
		}
	}
	public virtual ICollection<ReportShedule> ReportShedules
	{
		get
		{
			return this.reportShedules;
		}
		set
		{
			this.reportShedules = value;
		}
	}
	public virtual ICollection<ScheduleItem> ScheduleItems
	{
		get
		{
			return this.scheduleItems;
		}
		set
		{
			this.scheduleItems = value;
		}
	}

	/// <summary>
	/// Starts every collection as an empty HashSet, so a new User can have related items added
	/// before it is saved without null checks. Entity Framework also uses this parameterless
	/// constructor when it creates a user from the database and then loads related items into these
	/// collections.
	/// </summary>
	public User()
	{
		this.EventLogs = new HashSet<EventLog>();
		this.IdentificationRecords = new HashSet<IdentificationRecord>();
		this.UserToDevices = new HashSet<UserToDevice>();
		this.UserToUserGroups = new HashSet<UserToUserGroup>();
		this.GeoLocationToUsers = new HashSet<GeoLocationToUser>();
		this.ReportShedules = new HashSet<ReportShedule>();
		this.ScheduleItems = new HashSet<ScheduleItem>();
	}
}
}
