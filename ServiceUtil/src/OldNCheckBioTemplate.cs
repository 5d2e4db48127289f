/*
 * Holds one biometric record that cannot be changed after creation: a database id, an owning user
 * id, template bytes and PNG image bytes, all set once through the constructor and exposed through
 * getters only.
 */
namespace ServiceUtil
{
	public class OldNCheckBioTemplate
	{
		private int dbId;

		private byte[] imagePng;

		private byte[] template;

		private int userId;

		public OldNCheckBioTemplate(int dbId, int userId, byte[] template, byte[] imagePng)
		{
			this.dbId = -1;
			this.userId = -1;
			this.dbId = dbId;
			this.userId = userId;
			// The arrays are stored as given rather than copied, so changes a caller makes to them
			// show through Template and ImagePng.
			this.template = template;
			this.imagePng = imagePng;
		}

		public int DbId
		{
			get
			{
				return this.dbId;
			}
		}

		public byte[] Template
		{
			get
			{
				return this.template;
			}
		}

		public byte[] ImagePng
		{
			get
			{
				return this.imagePng;
			}
		}

		public int UserId
		{
			get
			{
				return this.userId;
			}
		}
	}
}
