/*
 * Master data for one artist, tied to a group by groupCode; position is nullable, so an artist may
 * have none.
 */
using com.quaretra.project.client.model.type;

namespace com.quaretra.project.client.model.asset
{
	/// <summary>
	/// 아티스트 마스터 데이터
	/// </summary>
	public class ArtistData
	{
		public short code { get; set; }
		public short groupCode { get; set; }
		public int index { get; set; }
		public PositionType? position { get; set; }
		public string analyticsData { get; set; }
	}
}
