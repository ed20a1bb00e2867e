namespace com.quaretra.project.client.model.type
{
	/// <summary>
	/// 멤버 포지션
	/// </summary>
	public enum PositionType
	{
		Vocal,
		Rap,
		Dance,
		Visual,
	}
}
