namespace com.quaretra.project.app.control.based
{
	/// <summary>
	/// 서버 요청 결과
	/// </summary>
	public enum API_RESULT
	{
		Ok,
		Duplicated,
		BadNickname,
		Except,
		NotLogin,
		UserNotFound,
		AuthFailed,
	}
}
