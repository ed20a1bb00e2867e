/*
 * Holds relative asset paths and builds the DownloadPath for a downloadable image. ToImagePath
 * files the image under folder/name and hands the URL's query text to DownloadPath along with it.
 */
using Ext.String;
using static Ext.Unity3D.Cdn.WWWFile;

namespace com.quaretra.project.app.control
{
	/// <summary>
	/// 에셋 경로
	/// </summary>
	public static class AssetPathControl
	{
		#region Constant

		public const string PATH_FOLDER_AUTO_SYNC = "autosync";
		public const string PATH_FOLDER_IMAGE_ICON = "image/icon";
		public const string PATH_FOLDER_IMAGE_EMBLEM = "image/emblem";
		public const string PATH_FOLDER_IMAGE_CARD = "image/card";
		public const string PATH_FOLDER_IMAGE_CASH_PURCHASE_EVENT = "image/cashpurchaseevent";

		public const string PATH_FILE_ASSET_GROUP = "asset/group";

		public const string VIDEO_MAIN = "video/main.mp4";
		public const string VIDEO_EASY = "video/easy.mp4";
		public const string VIDEO_NORMAL = "video/normal.mp4";
		public const string VIDEO_HARD = "video/hard.mp4";

		#endregion

		#region Static Method

		/// <summary>
		/// 이미지 다운로드 경로( URL 이 없으면 null )
		/// </summary>
		public static DownloadPath ToImagePath( string url, string folder, string name )
		{
			// No URL means nothing to download; returning null lets callers such as
			// CardItem.ExtractLargeImagePath and AssetControl.AddDownloadPath skip the entry.
			if( string.IsNullOrEmpty( url ) )
			{
				return null;
			}
			// Example: folder image/card and name 1203 give the local path image/card/1203; the
			// third argument is whatever UriQuery.ExtractQueryText takes from url.
			return new DownloadPath( url, folder + "/" + name, UriQuery.ExtractQueryText( url ), false );
		}

		#endregion
	}
}
