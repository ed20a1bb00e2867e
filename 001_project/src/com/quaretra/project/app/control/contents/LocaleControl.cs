using System.Collections.Generic;

using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
	/// <summary>
	/// 다국어 문자열 테이블
	/// </summary>
	public static class LocaleControl
	{
		#region Constant

		private const string CLASSNAME = "LocaleControl";

		#endregion

		#region Static Property

		/// <summary>
		/// 데이터 준비 여부
		/// </summary>
		public static bool IsOpened { get; private set; }

		/// <summary>
		/// 현재 언어 코드
		/// </summary>
		public static short LanguageCode { get; set; }

		/// <summary>
		/// 문자열 테이블 - Key( 문자열 Code ) Value( 언어별 문자열 )
		/// </summary>
		public static Dictionary<int, LocaleData> Map { get; private set; }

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
			Map = new Dictionary<int, LocaleData>( Storage<int, LocaleData>.Count );

			var iter = Storage<int, LocaleData>.First;
			while( null != iter )
			{
				var pair = iter.Value;
				iter = iter.Next;

				Map.Add( pair.Key, pair.Value );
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
		/// 현재 언어의 문자열( 없으면 빈 문자열 )
		/// </summary>
		public static string GetString( int code )
		{
			if( true == IsOpened && true == Map.TryGetValue( code, out var model ) && null != model.text && true == model.text.TryGetValue( LanguageCode, out var text ) )
			{
				return text;
			}
			return string.Empty;
		}

		#endregion
	}
}
