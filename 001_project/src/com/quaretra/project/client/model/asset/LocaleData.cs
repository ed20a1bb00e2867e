using System.Collections.Generic;

namespace com.quaretra.project.client.model.asset
{
	/// <summary>
	/// 다국어 문자열 마스터 데이터 - text( Key: 언어 코드, Value: 문자열 )
	/// </summary>
	public class LocaleData
	{
		public int code { get; set; }
		public Dictionary<short, string> text { get; set; }
	}
}
