/*
 * Describes one log entry as plain read-write properties with no checks: which user, when,
 * optional photo bytes and two integer type codes.
 */
using System;

namespace ServiceUtil
{
	public class OldNcheckLog
	{
		private int id;

		private int userId;

		private DateTime time;

		private byte[] photo;

		private int registerType;

		private int loginType;

		public OldNcheckLog()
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

		public int UserId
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

		/// <summary>
		/// Time is a value type, so an entry whose Time was never set holds DateTime.MinValue
		/// rather than null.
		/// </summary>
		public DateTime Time
		{
			get
			{
				return this.time;
			}
			set
			{
				this.time = value;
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

		/// <summary>
		/// RegisterType and LoginType are raw integers whose meanings are not defined in this
		/// class.
		/// </summary>
		public int RegisterType
		{
			get
			{
				return this.registerType;
			}
			set
			{
				this.registerType = value;
			}
		}

		public int LoginType
		{
			get
			{
				return this.loginType;
			}
			set
			{
				this.loginType = value;
			}
		}
	}
}
