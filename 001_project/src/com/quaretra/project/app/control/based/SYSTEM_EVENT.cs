namespace com.quaretra.project.app.control.based
{
	/// <summary>
	/// 모든 뷰에 공통인 이벤트( 뷰별 EVENT 와 겹치지 않도록 음수 )
	/// </summary>
	public enum SYSTEM_EVENT
	{
		Back = -1,
	}
}
