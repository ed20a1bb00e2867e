using System;
using System.Collections.Generic;

using Ext.Async;
using static Ext.Async.CancellableSignal;
using Ext.Collection.AntiGC;
using Ext.String;
using Ext.Unity3D.Cdn;
using static Ext.Unity3D.Cdn.WWWFile;
using UnityEngine;

using com.quaretra.project.app.util;
using com.quaretra.project.app.view;
using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 그룹 테이블
	/// </summary>
	public static class GroupControl
	{
		#region Constant

		private const string CLASSNAME = "GroupControl";

		#endregion

		#region Static Variable

		/// <summary>
		/// 그룹에 카드 여부
		/// </summary>
		public static bool IsExistCard = false;

		/// <summary>
		/// 명령 - 취소 여부
		/// </summary>
		private static BooleanFunction command_IsCancelled = () => { return !IsOpened; };

		/// <summary>
		/// 명령 - 갱신 완료
		/// </summary>
		private static Action command_OnDone = () => { IsDone = true; };

		/// <summary>
		/// Comparison( Index 순 정렬 )
		/// </summary>
		private static Comparison<Data> comparison_ByIndex = ( l, r ) => { return ( l.Index < r.Index ) ? -1 : ( ( l.Index > r.Index ) ? 1 : 0 ); };

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 엠블럼 갱신 완료 여부
		/// </summary>
		public static bool IsDone { get; private set; }

		/// <summary>
		/// 그룹 테이블 - Key( 그룹 Code ) Value( 그룹 정보 )
		/// </summary>
		public static Dictionary<short, Data> Map { get; private set; }

		/// <summary>
		/// 노출 가능한 그룹 리스트
		/// </summary>
		public static FastArray<Data> DisplayList { get; private set; }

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
			IsDone = false;

			// 데이터 준비
			Map = new Dictionary<short, Data>( Storage<short, GroupData>.Count );

			// Map is still empty at this point, so this capacity is always 0.
			var emblems = new List<EmblemInfo>( Map.Count );
			var iter = Storage<short, GroupData>.First;
			while( null != iter )
			{
				var pair = iter.Value;
				iter = iter.Next;

				var data = new Data( pair.Value );
				Map.Add( pair.Key, data );

				// Only groups that have an emblem index and a resolvable image path take part in
				// the emblem version check.
				if( true == data.EmblemIndex.HasValue )
				{
					var downloadPath = data.EmblemImagePath;
					if( null != downloadPath )
					{
						emblems.Add( new EmblemInfo( data.EmblemBuiltInResId, data.Code, data.EmblemIndex.Value, downloadPath.Url() ) );
					}
				}
			}
			// Needs Map to be fully filled first. The list is sorted by Index and filtered by the
			// current time.
			UpdateDisplayList();

			// 목록에 존재하는 엠블럼들의 최신 버전 확인
			IsDone = false;
			EmblemInfo.UpdateNewEmblems( new CancellableSignal( command_IsCancelled ), WWWFile.ReadVersion( WWWFile.MakeVersionPath( AssetPathControl.PATH_FILE_ASSET_GROUP ) ), emblems, command_OnDone );
		}

		/// <summary>
		/// 데이터를 초기화
		/// </summary>
		public static void Close()
		{
			if( IsOpened )
			{
				IsOpened = false;
				IsDone = false;

				Map = null;
				DisplayList = null;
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

		/// <summary>
		/// 노출 가능한 그룹 리스트를 갱신한다.
		/// </summary>
		public static void UpdateDisplayList()
		{
			if( true == IsOpened )
			{
				var list = new List<Data>();

				var iter = Map.GetEnumerator();
				while( true == iter.MoveNext() )
				{
					try
					{
						list.Add( iter.Current.Value );
					}
					catch( Exception exception ) { Debug.LogWarning( exception ); }
				}

				// Sorting by Index is stable across calls because the comparison is explicit.
				// Groups with equal Index values keep no guaranteed order.
				list.Sort( comparison_ByIndex );

				var now = TimeControl.CurrentTime;
				// DisplayList is rebuilt from scratch on each call, so callers must call this
				// again once time moves past a term boundary.
				DisplayList = new FastArray<Data>( list.Count );
				for( int i = 0; i < list.Count; ++i )
				{
					try
					{
						var data = list[i];

						if( true == data.IsDisplayed( now ) )
						{
							DisplayList.Add( data );
						}
					}
					catch( Exception exception )
					{
						Debug.LogWarning( exception );
						Debug.LogWarning( "IDX:" + i );
					}
				}
			}
		}

		#endregion

		#region Class

		/// <summary>
		/// 그룹 정보
		/// </summary>
		public class Data
		{
			/// <summary>
			/// 원본 데이터
			/// </summary>
			private GroupData model;

			/// <summary>
			/// 엠블럼 리소스
			/// </summary>
			private DownloadPath emblemImagePath;

			/// <summary>
			/// 생성자
			/// </summary>
			/// <param name="model">원본 데이터</param>
			public Data( GroupData model )
			{
				this.model = model;

				// The array is sized by MemberCount, and each artist is placed at its own Index.
				// An artist Index at or above MemberCount would be outside the array. Slots that
				// no artist fills stay empty.
				ArtistList = new FastArray<ArtistControl.Data>( MemberCount, MemberCount );
				Summary = new FastValueArray<PositionType>( MemberCount );
				// ArtistControl must already be open before GroupControl.Open runs, because every
				// Data scans ArtistControl.Map.
				foreach( var artist in ArtistControl.Map.Values )
				{
					if( Code == artist.GroupCode )
					{
						ArtistList[artist.Index] = ArtistControl.Find( artist.Code );

						if( artist.Position.HasValue )
						{
							// Each position is recorded once, so SummaryCount counts distinct
							// positions rather than members.
							if( false == Summary.Contains( artist.Position.Value ) )
							{
								Summary.Add( artist.Position.Value );
							}
						}
					}
				}

				AssetControl.AddDownloadPath( EmblemImagePath );
			}

			/// <summary>
			/// 코드
			/// </summary>
			public short Code
			{
				get { return model.code; }
			}

			/// <summary>
			/// 기간 정보
			/// </summary>
			public Term DisplayTerm
			{
				get { return TypeUtility.ToTerm(model, 5, -5); }
			}

			/// <summary>
			/// 순서
			/// </summary>
			public int Index
			{
				get { return model.index; }
			}

			/// <summary>
			/// 그룹 이름
			/// </summary>
			public string Name
			{
				get { return LocaleControl.GetString( model.localeName ); }
			}

			/// <summary>
			/// 카드북 그룹 이름
			/// </summary>
			public string CardBookName
			{
				get {  return LocaleControl.GetString(model.cardLocaleName);}
			}

			/// <summary>
			/// 멤버 수
			/// </summary>
			public short MemberCount
			{
				get { return model.memberCount; }
			}

			public string AnalyticsData
			{
				get { return model.analyticsData; }
			}

			/// <summary>
			/// 그룹에 소속된 멤버 리스트
			/// </summary>
			public FastArray<ArtistControl.Data> ArtistList { get; private set; }

			/// <summary>
			/// 소속 멤버의 포지션
			/// </summary>
			public FastValueArray<PositionType> Summary { get; private set; }

			/// <summary>
			/// 소속 멤버의 포지션 수
			/// </summary>
			public int SummaryCount
			{
				get { return Summary.Count; }
			}

			/// <summary>
			/// 엠블럼 리소스
			/// </summary>
			public DownloadPath EmblemImagePath
			{
				get
				{
					if( null == emblemImagePath )
					{
						emblemImagePath = AssetPathControl.ToImagePath( model.emblemImage, AssetPathControl.PATH_FOLDER_IMAGE_EMBLEM, Code.ToString() );
					}
					return emblemImagePath;
				}
			}

			/// <summary>
			/// 엠블럼 위치
			/// </summary>
			public short? EmblemIndex
			{
				get { return model.emblemIndex; }
			}

			/// <summary>
			/// 엠블럼 식별 키
			/// </summary>
			public string EmblemBuiltInResId
			{
				get { return model.emblemBuiltInResId; }
			}

			/// <summary>
			/// 노출 여부
			/// </summary>
			/// <param name="now">현재 시간</param>
			/// <returns>true(노출 가능), false(노출 불가능)</returns>
			public bool IsDisplayed( DateTime now )
			{
				return DisplayTerm.Contains( now );
			}

			/// <summary>
			/// 그룹 멤버의 인덱스 반환
			/// </summary>
			/// <param name="code">멤버 코드</param>
			public int GetArtistIndex( short code )
			{
				var data = ArtistControl.Find( code );
				// Returns -1 when the artist is not found. The artist's Index is returned without
				// checking that it belongs to this group.
				return ( null != data ) ? data.Index : -1;
			}
		}

		#endregion
	}
}
