/*
 * Carries one user's account data as a mutable set of fields: id, names, login name, password,
 * photo bytes, blocked flag, email, employee id and a password-enabled flag. Nothing is validated
 * or derived, and each property just reads or writes its backing field, so callers fill it in
 * after the parameterless constructor.
 */
namespace ServiceUtil
{
	public class OldNCheckUser
	{
		private int id;

		private string name;

		private string lastName;

		private string loginName;

		private string password;

		private byte[] photo;

		private bool isBlocked;

		private string email;

		private string empId;

		private bool isPasswdEnabled;

		/// <summary>
		/// Fields keep their defaults until set: the strings and Photo stay null, ID is 0 and both
		/// flags are false.
		/// </summary>
		public OldNCheckUser()
		{
		}

		public int ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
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

		/// <summary>
		/// Stores whatever string is assigned, with no hashing or checking done here.
		/// </summary>
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value;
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

		public bool IsBlocked
		{
			get
			{
				return this.isBlocked;
			}
			set
			{
				this.isBlocked = value;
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

		public string EmpId
		{
			get
			{
				return this.empId;
			}
			set
			{
				this.empId = value;
			}
		}

		public bool IsPasswdEnabled
		{
			get
			{
				return this.isPasswdEnabled;
			}
			set
			{
				this.isPasswdEnabled = value;
			}
		}
	}
}
