using Peltadex.Mobile.Sqlite;

namespace MobileBullet
{
	/// <summary>
	/// One named setting in the app database, kept as text under its key.
	/// </summary>
	[Table(PrimaryKey = "Key")]
	class SavedVariable
	{
		/// <summary>
		/// The keys; names and values are part of the app database's schema string.
		/// </summary>
		public enum PK
		{
			AppDbSchema,
			BoardDbSchema,
			ClientGuid,
			RequiredVersion,
			LatestVersion,
			UpgradeAppLink,
			DeviceDetailsSent,
			FirstRunTutorialDone,
			EulaAccepted,
			MonotonicallyIncreasingId,
			MediaStoreFullPath,
			PushNotificationToken,
			LastHashkey,
			LastActive,
		}

		public PK Key { get; set; }
		public string Value { get; set; }

		public SavedVariable()
		{
			Value = string.Empty;
		}

		public SavedVariable(PK key, string value)
		{
			Key = key;
			Value = value;
		}
	}
}
