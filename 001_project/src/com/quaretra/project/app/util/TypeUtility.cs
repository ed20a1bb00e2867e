using com.quaretra.project.client.model.asset;

namespace com.quaretra.project.app.util
{
	/// <summary>
	/// 모델 변환
	/// </summary>
	public static class TypeUtility
	{
		#region Static Method

		/// <summary>
		/// 모델의 기간을 변환( 시작 시간 + startMinutes, 종료 시간 + endMinutes )
		/// </summary>
		public static Term ToTerm( ITermData model, int startMinutes, int endMinutes )
		{
			return new Term( model.startDate?.AddMinutes( startMinutes ), model.endDate?.AddMinutes( endMinutes ) );
		}

		#endregion
	}
}
