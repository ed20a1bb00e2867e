using com.quaretra.project.client.model.type;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 버전 정보
	/// </summary>
	public class VersionControl
	{
		#region Static Property

		/// <summary>
		/// 빌드 언어
		/// </summary>
		public static Language BuildLanguage
		{
			get { return Language.Japanese; }
		}

		#endregion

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
