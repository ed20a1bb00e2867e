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
