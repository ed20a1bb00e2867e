namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 상점
	/// </summary>
	public class StoreControl
	{
		#region Static Property

		/// <summary>
		/// 상점이 열려 있는지 여부
		/// </summary>
		public static bool IsOpened { get; set; }

		#endregion
	}
}
