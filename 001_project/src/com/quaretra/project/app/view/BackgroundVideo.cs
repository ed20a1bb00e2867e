namespace com.quaretra.project.app.view
{
	/// <summary>
	/// 배경 영상 - 슬롯별 영상 URI
	/// </summary>
	public static class BackgroundVideo
	{
		#region Static Property

		/// <summary>
		/// 슬롯별 영상 URI( 0: 메인, 2: 일반, 3: 강화, 4: 어둠 배틀 맵 )
		/// </summary>
		public static string[] Uri { get; } = new string[5];

		#endregion

		#region Static Method

		/// <summary>
		/// 슬롯의 영상 URI 교체
		/// </summary>
		public static void ReplaceUri( int slot, string uri )
		{
			Uri[slot] = uri;
		}

		#endregion
	}
}
