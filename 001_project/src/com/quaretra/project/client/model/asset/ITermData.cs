using System;

namespace com.quaretra.project.client.model.asset
{
	/// <summary>
	/// 기간이 있는 마스터 데이터
	/// </summary>
	public interface ITermData
	{
		DateTime? startDate { get; }
		DateTime? endDate { get; }
	}
}
