using System;
using System.Collections.Generic;

using Ext.Async;
using Ext.String;

namespace com.quaretra.project.app.view
{
	/// <summary>
	/// 엠블럼 정보
	/// </summary>
	public class EmblemInfo
	{
		#region Static Property

		/// <summary>
		/// 설치된 버전보다 새 버전인 엠블럼( 내장 리소스 대신 다운로드한 이미지 사용 )
		/// </summary>
		public static List<EmblemInfo> NewEmblems { get; } = new List<EmblemInfo>();

		#endregion

		#region Property

		public string BuiltInResId { get; private set; }
		public short Code { get; private set; }
		public short Index { get; private set; }
		public string Url { get; private set; }

		#endregion

		#region Constructor

		public EmblemInfo( string builtInResId, short code, short index, string url )
		{
			this.BuiltInResId = builtInResId;
			this.Code = code;
			this.Index = index;
			this.Url = url;
		}

		#endregion

		#region Static Method

		/// <summary>
		/// 엠블럼별 URL 의 버전을 설치된 버전과 비교해 새 엠블럼을 갱신하고, 취소되지 않았으면 완료 처리
		/// </summary>
		public static void UpdateNewEmblems( CancellableSignal signal, string installedVersion, List<EmblemInfo> emblems, Action onDone )
		{
			NewEmblems.Clear();
			foreach( var emblem in emblems )
			{
				if( true == signal.IsCancelled )
				{
					return;
				}
				if( true == IsNewer( UriQuery.ExtractQueryText( emblem.Url ), installedVersion ) )
				{
					NewEmblems.Add( emblem );
				}
			}

			if( false == signal.IsCancelled && null != onDone )
			{
				onDone();
			}
		}

		/// <summary>
		/// 버전 비교( 둘 다 숫자이면 숫자로, 아니면 문자열로 )
		/// </summary>
		private static bool IsNewer( string version, string installedVersion )
		{
			if( string.IsNullOrEmpty( version ) )
			{
				return false;
			}
			if( long.TryParse( version, out var number ) && long.TryParse( installedVersion, out var installed ) )
			{
				return installed < number;
			}
			return 0 < string.CompareOrdinal( version, installedVersion ?? string.Empty );
		}

		#endregion
	}
}
