// Stand-in for the Tapjoy analytics service the game reports to: keeps each event it is given, in order.
using System.Collections.Generic;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// Tapjoy 이벤트 기록
	/// </summary>
	public static class TapjoyControl
	{
		#region Static Property

		/// <summary>
		/// 받은 이벤트( category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3 )
		/// </summary>
		public static List<object[]> Events { get; } = new List<object[]>();

		#endregion

		#region Static Method

		/// <summary>
		/// 이벤트 기록
		/// </summary>
		public static void TrackEvent( string category, string name, string parameter1, string parameter2, string value1Name, long value1, string value2Name, long value2, string value3Name, long value3 )
		{
			Events.Add( new object[] { category, name, parameter1, parameter2, value1Name, value1, value2Name, value2, value3Name, value3 } );
		}

		#endregion
	}
}
