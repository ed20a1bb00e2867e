namespace com.quaretra.project.client.model.type
{
	/// <summary>
	/// 카드 등급
	/// </summary>
	public enum CardGrade
	{
		C,
		B,
		A,
		S,
		R,
	}
}
