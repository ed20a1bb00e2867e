using System.Collections.Generic;

using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 아티스트 테이블
	/// </summary>
	public static class ArtistControl
	{
		#region Constant

		private const string CLASSNAME = "ArtistControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 아티스트 테이블 - Key( 아티스트 Code ) Value( 아티스트 정보 )
		/// </summary>
		public static Dictionary<short, Data> Map { get; private set; }

		#endregion

		#region Static Method

		///<summary>
		/// 저장소에 저장된 데이터로 데이터 생성
		///</summary>
		public static void Open()
		{
			// 현재 상태 초기화
			Close();

			// 준비 상태 활성화
			IsOpened = true;

			// 데이터 준비
			Map = new Dictionary<short, Data>( Storage<short, ArtistData>.Count );

			var iter = Storage<short, ArtistData>.First;
			while( null != iter )
			{
				var pair = iter.Value;
				iter = iter.Next;

				Map.Add( pair.Key, new Data( pair.Value ) );
			}
		}

		/// <summary>
		/// 데이터를 초기화
		/// </summary>
		public static void Close()
		{
			if( IsOpened )
			{
				IsOpened = false;

				Map = null;
			}
		}

		/// <summary>
		/// 검색
		/// </summary>
		public static Data Find( short code )
		{
			if( true == IsOpened && true == Map.TryGetValue( code, out var model ) )
			{
				return model;
			}
			return null;
		}

		#endregion

		#region Class

		/// <summary>
		/// 아티스트 정보
		/// </summary>
		public class Data
		{
			/// <summary>
			/// 원본 데이터
			/// </summary>
			private ArtistData model;

			/// <summary>
			/// 생성자
			/// </summary>
			/// <param name="model">원본 데이터</param>
			public Data( ArtistData model )
			{
				this.model = model;
			}

			/// <summary>
			/// 코드
			/// </summary>
			public short Code
			{
				get { return model.code; }
			}

			/// <summary>
			/// 그룹 코드
			/// </summary>
			public short GroupCode
			{
				get { return model.groupCode; }
			}

			/// <summary>
			/// 그룹 내 순서
			/// </summary>
			public int Index
			{
				get { return model.index; }
			}

			/// <summary>
			/// 포지션
			/// </summary>
			public PositionType? Position
			{
				get { return model.position; }
			}

			public string AnalyticsData
			{
				get { return model.analyticsData; }
			}
		}

		#endregion
	}
}
