namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 씬 정보
	/// </summary>
	public static class SceneControl
	{
		#region Static Property

		/// <summary>
		/// 현재 씬
		/// </summary>
		public static SCENE_TYPE SceneId { get; set; }

		#endregion

		#region Enum

		/// <summary>
		/// 씬 종류( None: 아직 씬이 없음 )
		/// </summary>
		public enum SCENE_TYPE
		{
			None,
			Entry,
			Title,
			IngameLoading,
			Ingame,
		}

		#endregion
	}
}
