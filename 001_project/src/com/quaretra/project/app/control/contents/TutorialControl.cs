namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 튜토리얼 진행
	/// </summary>
	public class TutorialControl
	{
		#region Constant

		private const string CLASSNAME = "TutorialControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		#endregion

		#region Static Method

		///<summary>
		/// 데이터 생성
		///</summary>
		public static void Open()
		{
			// 현재 상태 초기화
			Close();

			// 준비 상태 활성화
			IsOpened = true;
		}

		/// <summary>
		/// 데이터를 초기화
		/// </summary>
		public static void Close()
		{
			if( IsOpened )
			{
				IsOpened = false;
			}
		}

		#endregion
	}
}
