using System;
using System.Collections.Generic;
using System.IO;

using Ext.Unity3D.Cdn;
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
		/// 텍스처 미리 받기( 모두 받으면 콜백 )
		/// </summary>
		public static void PreloadTexture( List<DownloadPath> list, Action callback )
		{
			int remain = list.Count;
			if( 0 == remain && null != callback )
			{
				callback();
			}
			foreach( var path in list )
			{
				WWWFile.LoadFrom_Ram_or_File_or_Location( WWWFile.TYPE.Texture, path.Url(), WWWFile_DownloadPathExternalInterface.FilePath( path ),
					WWWFile_DownloadPathExternalInterface.Version( path ), WWWFile_DownloadPathExternalInterface.Locations( path ), 16, WWWFile.ORDER.Default, ( result ) =>
				{
					if( 0 == --remain && null != callback ) callback();
				} );
			}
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
