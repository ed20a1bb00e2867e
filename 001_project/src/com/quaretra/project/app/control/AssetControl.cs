using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Ext.Unity3D.Cdn;
using com.quaretra.project.app.control.based;
using static Ext.Unity3D.Cdn.WWWFile;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 에셋 관리
	/// </summary>
	public class AssetControl
	{
		#region Constant

		public const string SOUND_OPENNORMAL = "sound/open_normal";
		public const string SOUND_OPENPREMIUM = "sound/open_premium";
		public const string SOUND_RECIVEWIND = "sound/receive_wind";
		public const string SOUND_CARDRECIEVE = "sound/card_receive";
		public const string SOUND_EQUIP = "sound/equip";

		#endregion

		#region Static Field

		private static readonly HttpClient http = new HttpClient();

		#endregion

		#region Static Property

		/// <summary>
		/// 다운로드할 파일 목록
		/// </summary>
		public static List<DownloadPath> DownloadList { get; } = new List<DownloadPath>();

		#endregion

		#region Static Method

		/// <summary>
		/// 다운로드할 파일 추가( null 이거나 이미 있는 파일은 제외 )
		/// </summary>
		public static void AddDownloadPath( DownloadPath path )
		{
			if( null != path && false == DownloadList.Contains( path ) )
			{
				DownloadList.Add( path );
			}
		}

		/// <summary>
		/// 텍스처 미리 받기( 설치되지 않은 파일을 받아 설치하고, 모두 끝나면 다음 프레임에 콜백 )
		/// </summary>
		public static void PreloadTexture( List<DownloadPath> list, Action callback )
		{
			CoroutineTaskManager.AddTask( WaitFor( Task.WhenAll( list.Select( Install ) ), callback ) );
		}

		private static async Task Install( DownloadPath path )
		{
			var file = new Uri( DownloadPath.GetFileInstalledUri( path ) ).LocalPath;
			if( false == File.Exists( file ) )
			{
				var bytes = await http.GetByteArrayAsync( path.Url() );
				Directory.CreateDirectory( Path.GetDirectoryName( file ) );
				await File.WriteAllBytesAsync( file, bytes );
			}
		}

		private static IEnumerator WaitFor( Task task, Action callback )
		{
			while( false == task.IsCompleted )
			{
				yield return null;
			}
			if( null != callback ) callback();
		}

		/// <summary>
		/// 다운로드한 에셋 파일을 모두 삭제
		/// </summary>
		public static void Uninstall()
		{
			if( true == Directory.Exists( WWWFile.InstallRoot ) )
			{
				Directory.Delete( WWWFile.InstallRoot, true );
			}
		}

		#endregion
	}
}
