/*
 * Holds one licence record (an application id, a user id and the raw licence bytes) in read-write
 * properties that XmlSerializer writes as child elements.
 */
namespace Ixsato.Licence.Common.DB
{
	public class ApplicationLicence
	{
		private int mApplicationID;

		private string mUserID;

		private byte[] mLicence;

		[System.Xml.Serialization.XmlElement]
		public int AppId
		{
			get
			{
				return mApplicationID;
			}
			set
			{
				mApplicationID = value;
			}
		}

		[System.Xml.Serialization.XmlElement]
		public string UserId
		{
			get
			{
				return mUserID;
			}
			set
			{
				mUserID = value;
			}
		}

		[System.Xml.Serialization.XmlElement]
		public byte[] Licence
		{
			get
			{
				return mLicence;
			}
			set
			{
				mLicence = value;
			}
		}

		public ApplicationLicence(int appId, string userId, byte[] licence)
		{
			mApplicationID = appId;
			mUserID = userId;
			mLicence = licence;
		}

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create instances; it leaves AppId
		/// at 0 and UserId and Licence null.
		/// </summary>
		public ApplicationLicence()
		{
		}
	}
}
