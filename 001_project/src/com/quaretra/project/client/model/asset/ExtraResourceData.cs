namespace com.quaretra.project.client.model.asset
{
	/// <summary>
	/// 추가 리소스 마스터 데이터
	/// </summary>
	public class ExtraResourceData
	{
		public short code { get; set; }
		public string url { get; set; }
	}
}
