namespace WSBSyncAPP
{
	/// <summary>
	/// Sync login, with the ID and password held as public string fields.
	/// </summary>
	public class SyncSetting
	{
		/// <summary>
		/// ID
		/// </summary>
		public string strID;
		/// <summary>
		/// 密码
		/// </summary>
		public string strPassword;
	}

}
