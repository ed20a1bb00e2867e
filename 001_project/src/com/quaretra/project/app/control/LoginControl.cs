using UnityEngine;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 로그인 계정 정보( PlayerPrefs 에 저장 )
	/// </summary>
	public static class LoginControl
	{
		#region Constant

		private const string KEY_AUTH = "LoginControl.Auth";
		private const string KEY_ACCOUNT_CODE = "LoginControl.AccountCode";

		#endregion

		#region Static Property

		/// <summary>
		/// 저장된 인증 문자열( 없으면 빈 문자열 )
		/// </summary>
		public static string Auth
		{
			get { return PlayerPrefs.GetString( KEY_AUTH, string.Empty ); }
			set { PlayerPrefs.SetString( KEY_AUTH, value ); }
		}

		/// <summary>
		/// 저장된 계정 코드( 없으면 빈 문자열 )
		/// </summary>
		public static string AccountCode
		{
			get { return PlayerPrefs.GetString( KEY_ACCOUNT_CODE, string.Empty ); }
			set { PlayerPrefs.SetString( KEY_ACCOUNT_CODE, value ); }
		}

		#endregion

		#region Static Method

		/// <summary>
		/// 저장된 계정 정보를 삭제
		/// </summary>
		public static void ClearAccount()
		{
			PlayerPrefs.DeleteKey( KEY_AUTH );
			PlayerPrefs.DeleteKey( KEY_ACCOUNT_CODE );
		}

		#endregion
	}
}
