namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 버전 정보
	/// </summary>
	public class VersionControl
	{
		#region Enum

		/// <summary>
		/// 서버 종류
		/// </summary>
		public enum SERVER_TYPE
		{
			Local,
			Dev,
			Qa,
			Deploy,
			Real,
		}

		#endregion
	}
}
