using System;

namespace com.quaretra.project.app.util
{
	/// <summary>
	/// 기간
	/// </summary>
	public class Term
	{
		#region Property

		/// <summary>
		/// 시작 시간( null 이면 제한 없음 )
		/// </summary>
		public DateTime? Start { get; private set; }

		/// <summary>
		/// 종료 시간( null 이면 제한 없음 )
		/// </summary>
		public DateTime? End { get; private set; }

		#endregion

		#region Constructor

		public Term( DateTime? start, DateTime? end )
		{
			this.Start = start;
			this.End = end;
		}

		#endregion

		#region Function

		/// <summary>
		/// 기간 안에 포함되는지 체크( 시작 이상, 종료 미만 )
		/// </summary>
		public bool Contains( DateTime time )
		{
			return ( false == Start.HasValue || Start.Value <= time ) && ( false == End.HasValue || time < End.Value );
		}

		#endregion
	}
}
