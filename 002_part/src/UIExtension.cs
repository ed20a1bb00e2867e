/// <summary>
/// Loads CDN textures into NGUI UITexture and uGUI RawImage widgets, and computes x positions that
/// centre two widgets side by side. Each widget's WWWGeneration is kept in uiTag[1] or in a weak
/// table, and holds the pending load and a counter. Starting a download or setting a built-in
/// texture cancels that load and bumps the counter. Each download callback compares the counter
/// value it captured and does nothing once the two differ.
/// </summary>
public static class UIExtension {
	/// <summary>
	/// value counts SetTexture and SetTextureFromBuiltIn calls on one widget, so a download callback
	/// can tell whether a newer request has replaced it.
	/// </summary>
	public class WWWGeneration {
		public bool isAutoVisible;
		public Ext.Unity3D.Cdn.WWWFile.Result result;
		/// <summary>
		/// Starts at -1 so SetCdnTexture's first increment gives 0, the same value SetTexture
		/// assigns to a fresh object.
		/// </summary>
		public int value = -1;
		public WWWGeneration() {}
	}

	/// <summary>
	/// Returns the load handle, or null when the path lacks a URL or file path; with isAutoVisible
	/// the widget stays hidden until the download succeeds.
	/// </summary>
	public static Ext.Unity3D.Cdn.WWWFile.Result SetTexture(this UITexture tex, TexturePath path, bool isMakePixelPerfect = false, bool isAutoVisible = true, System.Action<bool> callback = null) {
		if (tex) {
			if (!string.IsNullOrEmpty(path.Url) && !string.IsNullOrEmpty(path.FilePath)) {
				ClearTexture(tex);

				var gen = tex.uiTag[1] as WWWGeneration;
				int genValue;
				// Bumping the counter makes any earlier request's callback stale.
				if (gen != null) {
					++gen.value;
					genValue = gen.value;
				} else {
					gen = new WWWGeneration();
					genValue = gen.value = 0;
					tex.uiTag[1] = gen;
				}

				if (isAutoVisible) {
					tex.enabled = false;
					gen.isAutoVisible = true;
				}

				Ext.Unity3D.Cdn.WWWFile.OnResultCallback onResult = (r) => {
					// Skipped if the widget was destroyed or a newer call moved the counter on.
					if (tex && genValue == gen.value) {
						if (r.Value.IsSucceed) {
							tex.mainTexture = r.Value.Texture;

							if (isMakePixelPerfect)
								tex.MakePixelPerfect();

							if (isAutoVisible)
								tex.enabled = true;

							if (null != callback)
								callback(true);
						} else {
							// The finished load is dropped from gen so the fallback's Cancel has
							// nothing to stop.
							gen.result = null;
							if (null != path.DefaultTexture)
								SetTextureFromBuiltIn(tex, path.DefaultTexture, isMakePixelPerfect, isAutoVisible);

							if (null != callback)
								callback(false);
						}
					}
				};

				return Load(gen, path, onResult);
			} else if (null != path.DefaultTexture) {
				SetTextureFromBuiltIn(tex, path.DefaultTexture, isMakePixelPerfect, isAutoVisible);
			}

			// Reached only when nothing was downloaded, so callback gets false even if a fallback
			// texture was shown.
			if (null != callback)
				callback(false);
		}
		return null;
	}

	static Ext.Unity3D.Cdn.WWWFile.Result Load(WWWGeneration gen, TexturePath path, Ext.Unity3D.Cdn.WWWFile.OnResultCallback callback) {
		var result = Ext.Unity3D.Cdn.WWWFile.LoadFrom_Ram_or_File_or_Location(Ext.Unity3D.Cdn.WWWFile.TYPE.Texture,
			path.Url, path.FilePath, path.Version, path.Locations, 16, Ext.Unity3D.Cdn.WWWFile.ORDER.Default, callback);
		// Kept so that a later request or ClearTexture can cancel it.
		gen.result = result;
		return result;
	}

	static void Cancel(WWWGeneration gen) {
		var result = gen.result;
		gen.result = null;

		// Only an unfinished load is cancelled; gen.result is cleared either way.
		if (result != null && result.Value != null && !result.Value.IsDone)
			result.Cancel();
	}

	/// <summary>
	/// Does nothing for a widget SetTexture never downloaded into; otherwise it cancels the load,
	/// empties tex and shows it again if SetTexture hid it.
	/// </summary>
	public static void ClearTexture(this UITexture tex) {
		var gen = tex.uiTag[1] as WWWGeneration;
		if (gen != null) {
			Cancel(gen);

			tex.mainTexture = null;
			if (gen.isAutoVisible) {
				gen.isAutoVisible = false;
				tex.enabled = true;
			}
		}
	}

	/// <summary>
	/// Weak keys let an entry vanish with its RawImage instead of keeping the image alive.
	/// </summary>
	static readonly System.Runtime.CompilerServices.ConditionalWeakTable<UnityEngine.UI.RawImage, WWWGeneration> rawImageGenerations =
		new System.Runtime.CompilerServices.ConditionalWeakTable<UnityEngine.UI.RawImage, WWWGeneration>();

	/// <summary>
	/// The uGUI twin of SetTexture, for a RawImage: drops what it showed and keeps it hidden until the newest
	/// download arrives. A failed or missing download leaves it empty and hidden.
	/// </summary>
	public static Ext.Unity3D.Cdn.WWWFile.Result SetCdnTexture(this UnityEngine.UI.RawImage image, Ext.Unity3D.Cdn.WWWFile.DownloadPath path, System.Action<bool> callback = null) {
		if (image) {
			var gen = rawImageGenerations.GetOrCreateValue(image);
			Cancel(gen);
			int genValue = ++gen.value;
			image.texture = null;
			image.enabled = false;

			TexturePath texturePath = path;
			if (!string.IsNullOrEmpty(texturePath.Url) && !string.IsNullOrEmpty(texturePath.FilePath)) {
				return Load(gen, texturePath, (r) => {
					if (image && genValue == gen.value) {
						// The texture is assigned even on failure, but the image stays hidden
						// unless the load succeeded.
						image.texture = r.Value.Texture;
						image.enabled = r.Value.IsSucceed;

						if (null != callback)
							callback(r.Value.IsSucceed);
					}
				});
			}

			if (null != callback)
				callback(false);
		}
		return null;
	}

	/// <summary>
	/// With isAutoVisible the widget is shown at once, which undoes SetTexture's hiding.
	/// </summary>
	public static void SetTextureFromBuiltIn(this UITexture tex, UnityEngine.Texture texture, bool isMakePixelPerfect = false, bool isAutoVisible = true) {
		if (tex) {
			var gen = tex.uiTag[1] as WWWGeneration;
			// Cancels any pending download and makes its callback stale.
			if (gen != null) {
				Cancel(gen);
				++gen.value;
			}

			tex.mainTexture = texture;
			if (isMakePixelPerfect)
				tex.MakePixelPerfect();

			if (isAutoVisible)
				tex.enabled = true;
		}
	}

	public struct CenterPositionAB {
		public float posA, posB;
	}
	/// <summary>
	/// Centres a left and a right NGUI widget, leftPadding apart, around x = 0, using their scaled
	/// widths and pivots.
	/// </summary>
	public static CenterPositionAB CalculateCenterLeftRight(UIWidget left, UIWidget right, float leftPadding = 0) {
		var sizeA = left.relativeSize;
		var sizeB = right.relativeSize;
		sizeA.Scale(left.cachedTransform.localScale);
		sizeB.Scale(right.cachedTransform.localScale);

		return CalculateCenterLeftRight(sizeA, left.pivot, sizeB, right.pivot, leftPadding);
	}

	/// <summary>
	/// The same for uGUI: a pivot x of 0, 0.5 or 1 places an element as NGUI's left, centre or right pivot, and one
	/// between as the nearest of them.
	/// </summary>
	public static CenterPositionAB CalculateCenterLeftRight(this UnityEngine.RectTransform left, UnityEngine.RectTransform right, float leftPadding = 0) {
		var sizeA = left.rect.size;
		var sizeB = right.rect.size;
		sizeA.Scale(left.localScale);
		sizeB.Scale(right.localScale);

		return CalculateCenterLeftRight(sizeA, PivotOf(left), sizeB, PivotOf(right), leftPadding);
	}

	/// <summary>
	/// A pivot x of 0.2 maps to Left, 0.6 to Center and 0.8 to Right.
	/// </summary>
	static UIWidget.Pivot PivotOf(UnityEngine.RectTransform rt) {
		return rt.pivot.x < 0.25f ? UIWidget.Pivot.Left : (rt.pivot.x > 0.75f ? UIWidget.Pivot.Right : UIWidget.Pivot.Center);
	}

	static CenterPositionAB CalculateCenterLeftRight(UnityEngine.Vector2 sizeA, UIWidget.Pivot leftPivot, UnityEngine.Vector2 sizeB, UIWidget.Pivot rightPivot, float leftPadding) {
		CenterPositionAB ret;

		// Widths 100 and 60 with padding 10 make a 170-wide row from -85 to 85. A's right edge is
		// therefore at 15, and posB starts at B's left edge, 25.
		ret.posA = ret.posB = -(sizeA.x + leftPadding + sizeB.x) * 0.5f + sizeA.x;
		ret.posB += leftPadding;
		// posA moves to A's pivot: a left pivot gives -85, a centre pivot -35, and a right pivot
		// stays at 15.
		switch (leftPivot) {
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.BottomLeft:
			ret.posA += -sizeA.x;
			break;
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Bottom:
			ret.posA += -sizeA.x * 0.5f;
			break;
		case UIWidget.Pivot.TopRight:
		case UIWidget.Pivot.Right:
		case UIWidget.Pivot.BottomRight:
			break;
		default:
			break;
		}
		// posB likewise goes to 55 for a centre pivot or to 85 for a right one.
		switch (rightPivot) {
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.BottomLeft:
			break;
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Bottom:
			ret.posB += sizeB.x * 0.5f;
			break;
		case UIWidget.Pivot.TopRight:
		case UIWidget.Pivot.Right:
		case UIWidget.Pivot.BottomRight:
			ret.posB += sizeB.x;
			break;
		default:
			break;
		}

		return ret;
	}

	public enum PivotY {
		Top, Center, Bottom
	}
}
