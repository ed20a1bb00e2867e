/// <summary>
/// Describes where a texture comes from: either a CDN download path with an optional fallback
/// texture, or only an in-memory texture with no path. IsUsingDownloadPath tells the two forms
/// apart. The path-describing properties forward the stored path, null included, to
/// WWWFile_DownloadPathExternalInterface. DefaultTexture returns the fallback.
/// </summary>
public struct TexturePath {
	Ext.Unity3D.Cdn.WWWFile.DownloadPath downloadPath;
	UnityEngine.Texture rawTexture;

	public TexturePath(UnityEngine.Texture builtIn) {
		downloadPath = null;
		rawTexture = builtIn;
	}

	public TexturePath(Ext.Unity3D.Cdn.WWWFile.DownloadPath path, UnityEngine.Texture rawTexture) {
		downloadPath = path;
		this.rawTexture = rawTexture;
	}

	public TexturePath(TexturePath path) {
		downloadPath = path.downloadPath;
		rawTexture = path.rawTexture;
	}

	public bool IsUsingDownloadPath { get { return null != downloadPath; } }
	public string Url { get { return Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.Url(downloadPath); } }
	public string FilePath { get { return Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.FilePath(downloadPath); } }
	public string Version { get { return Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.Version(downloadPath); } }
	public bool IsBuiltIn { get { return Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.IsBuiltIn(downloadPath); } }
	public bool IsLinked { get { return Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.IsLinked(downloadPath); } }
	public Ext.Unity3D.Cdn.WWWFile.Location[] Locations { get { return Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.Locations(downloadPath); } }

	public UnityEngine.Texture DefaultTexture { get { return rawTexture; } }

	public override string ToString() {
		return string.Format("{{downloadPath:{0}, rawTexture:{1}}}", downloadPath, rawTexture);
	}

	/// <summary>
	/// Lets a DownloadPath stand wherever a TexturePath is expected, with no fallback texture. The
	/// reverse conversion below drops the fallback.
	/// </summary>
	public static implicit operator TexturePath(Ext.Unity3D.Cdn.WWWFile.DownloadPath path) {
		return new TexturePath(path, null);
	}

	public static implicit operator Ext.Unity3D.Cdn.WWWFile.DownloadPath(TexturePath path) {
		return path.downloadPath;
	}
}
