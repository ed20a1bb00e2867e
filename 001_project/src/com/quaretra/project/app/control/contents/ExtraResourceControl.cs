using System.Collections.Generic;

using static Ext.Unity3D.Cdn.WWWFile;
using UnityEngine;

using com.quaretra.project.app.util;
using com.quaretra.project.app.view;
using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 추가 리소스 테이블
	/// </summary>
	public static class ExtraResourceControl
	{
		#region Constant

		private const string CLASSNAME = "ExtraResourceControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 추가 리소스 테이블 - Key( 코드 ) Value( 추가 리소스 정보 )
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
			Map = new Dictionary<short, Data>( Storage<short, ExtraResourceData>.Count );

			// Each row is resolved in its constructor. Some codes also replace background video
			// URIs as a side effect, so reopening the table repeats those replacements.
			var iter = Storage<short, ExtraResourceData>.First;
			while( null != iter )
			{
				var pair = iter.Value;
				iter = iter.Next;

				var data = new Data( pair.Value );
				Map.Add( pair.Key, data );
			}
		}

		/// <summary>
		/// 데이터를 초기화
		/// </summary>
		public static void Close()
		{
			if( true == IsOpened )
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
		/// 추가 리소스 정보
		/// </summary>
		public class Data
		{
			/// <summary>
			/// 원본 데이터
			/// </summary>
			private ExtraResourceData model;

			/// <summary>
			/// 생성자
			/// </summary>
			/// <param name="model">원본 데이터</param>
			public Data( ExtraResourceData model )
			{
				this.model = model;

				// Codes 1 to 4 map to fixed background video slots. Note that code 2 uses slot 2
				// and slot 1 is not used here. Code 1004 points at the auto-sync folder. Icon
				// codes get an image path. Any other code leaves File null, so the entry is
				// invalid.
				switch( Code )
				{
					// 배경 - 메인, 신부 선택, 카드 합성 메인, 신부 강화 메인
					case  1:
					{
						// File must be set before DownloadPath is read, because the getter returns
						// null while File is null.
						File = AssetPathControl.VIDEO_MAIN;
						BackgroundVideo.ReplaceUri( 0, Ext.Unity3D.Cdn.WWWFile.DownloadPath.GetFileInstalledUri( DownloadPath ) );
					} break;

					// 배경 - 일반 배틀 맵
					case  2:
					{
						File = AssetPathControl.VIDEO_EASY;
						BackgroundVideo.ReplaceUri( 2, Ext.Unity3D.Cdn.WWWFile.DownloadPath.GetFileInstalledUri( DownloadPath ) );
					} break;

					// 배경 - 강화 배틀 맵
					case  3:
					{
						File = AssetPathControl.VIDEO_NORMAL;
						BackgroundVideo.ReplaceUri( 3, Ext.Unity3D.Cdn.WWWFile.DownloadPath.GetFileInstalledUri( DownloadPath ) );
					} break;

					// 배경 - 어둠 배틀 맵
					case  4:
					{
						File = AssetPathControl.VIDEO_HARD;
						BackgroundVideo.ReplaceUri( 4, Ext.Unity3D.Cdn.WWWFile.DownloadPath.GetFileInstalledUri( DownloadPath ) );
					} break;

					case 1004:
					{
						File = AssetPathControl.PATH_FOLDER_AUTO_SYNC;
					} break;

					default:
					{
						if( true == IsIcon )
						{
							File = AssetPathControl.PATH_FOLDER_IMAGE_ICON;

							// Icons replace the lazily built path with an image path and register
							// it for download.
							DownloadPath = AssetPathControl.ToImagePath( model.url, AssetPathControl.PATH_FOLDER_IMAGE_ICON, Code.ToString() );
							AssetControl.AddDownloadPath( DownloadPath );
						}
					} break;
				}
			}

			/// <summary>
			/// 코드
			/// </summary>
			public short Code
			{
				get { return model.code; }
			}

			/// <summary>
			/// URL
			/// </summary>
			public string Url
			{
				get { return model.url; }
			}

			/// <summary>
			/// 리소스 경로
			/// </summary>
			private string File;

			/// <summary>
			/// 리소스 다운로드 정보
			/// </summary>
			private DownloadPath downloadPath;

			/// <summary>
			/// 리소스 경로 정보
			/// </summary>
			public DownloadPath DownloadPath
			{
				get
				{
					if( true == IsValid )
					{
						if( null == downloadPath )
						{
							// The path is built once from the URL and File, with the URL's query
							// text passed as the third argument.
							downloadPath = new DownloadPath( Url, File, Ext.String.UriQuery.ExtractQueryText( Url ), true );
						}
						return downloadPath;
					}
					return null;
				}
				set
				{
					downloadPath = value;
				}
			}

			/// <summary>
			/// 유효성 체크
			/// </summary>
			public bool IsValid
			{
				get { return null != File; }
			}

			/// <summary>
			/// 아이콘 타입 체크
			/// </summary>
			public bool IsIcon
			{
				// Icon codes run from 201 up to 999, inclusive of both ends.
				get { return ( 201 <= Code && Code < 1000 ); }
			}
		}

		#endregion
	}
}
