using System.IO;

using Ext.Unity3D.Cdn;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 에셋 관리
	/// </summary>
	public class AssetControl
	{
		#region Static Method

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
