using System;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 시간 정보
	/// </summary>
	public static class TimeControl
	{
		#region Static Property

		/// <summary>
		/// 현재 시간
		/// </summary>
		public static DateTime CurrentTime
		{
			get { return DateTime.Now; }
		}

		/// <summary>
		/// 현재 시간( 1970-01-01 UTC 부터의 ms )
		/// </summary>
		public static long CurrentTimeMs
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		}

		#endregion
	}
}
