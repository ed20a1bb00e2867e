/*
 * Master data for one cash purchase event, pointing at a diamond store entry. Through ITermData,
 * its start and end dates may each be null.
 */
using System;

using com.quaretra.project.client.model.type;

namespace com.quaretra.project.client.model.asset
{
	/// <summary>
	/// 현금 구매 이벤트 마스터 데이터
	/// </summary>
	public class CashPurchaseEventData : ITermData
	{
		public short code { get; set; }
		public ItemCategory paymentCategory { get; set; }
		public short diamondStoreCode { get; set; }
		public short buyCount { get; set; }
		public string productImage { get; set; }
		public DateTime? startDate { get; set; }
		public DateTime? endDate { get; set; }
	}
}
