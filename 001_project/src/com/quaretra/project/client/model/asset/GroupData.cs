/*
 * Master data for one group, which ArtistData refers to through groupCode, with optional start and
 * end dates through ITermData.
 */
using System;

namespace com.quaretra.project.client.model.asset
{
	/// <summary>
	/// 그룹 마스터 데이터
	/// </summary>
	public class GroupData : ITermData
	{
		public short code { get; set; }
		public int index { get; set; }
		public int localeName { get; set; }
		public int cardLocaleName { get; set; }
		public short memberCount { get; set; }
		public string analyticsData { get; set; }
		public string emblemImage { get; set; }
		/// <summary>
		/// Nullable, unlike index, so a group may have no emblem index.
		/// </summary>
		public short? emblemIndex { get; set; }
		public string emblemBuiltInResId { get; set; }
		public DateTime? startDate { get; set; }
		public DateTime? endDate { get; set; }
	}
}
