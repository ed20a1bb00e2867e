/*
 * Tests texture loading on a UITexture. SetTexture downloads from a local ImageServer, caches the
 * file and reports success or failure through a callback. A failed or missing download falls back
 * to a default texture. A later call replaces a pending earlier one, and ClearTexture or
 * SetTextureFromBuiltIn stop it. Each test gets a fresh server and widget, both disposed
 * afterwards. Path puts a new Guid in each cache name, so no test finds another test's cached
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ext.Unity3D.Cdn;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UIExtensionTests : IDisposable
    {
        private readonly ImageServer files = new ImageServer();
        private readonly UITexture tex = Prefab.Instantiate<UITexture>();

        public void Dispose()
        {
            files.Dispose();
            UnityEngine.Object.Destroy(tex.gameObject);
        }

        private TexturePath Path(string name, Texture fallback = null)
        {
            return new TexturePath(new WWWFile.DownloadPath(files.Root + name, "test/" + name + Guid.NewGuid(), "1", false), fallback);
        }

        [Fact]
        public void SetTextureShowsTheDownloadThenTheCachedCopy()
        {
            var path = Path("wide.png");
            bool? loaded = null;
            // The widget stays hidden until the load ends; here it then takes the image's 30×20
            // size as its scale.
            tex.SetTexture(path, true, true, ok => loaded = ok);
            Assert.False(tex.enabled);
            Host.Until(() => loaded != null);

            Assert.True(loaded.Value && tex.enabled);
            Assert.Equal((30, 20), (tex.mainTexture.width, tex.mainTexture.height));
            Assert.Equal(new Vector3(30, 20, 1).ToString(), tex.cachedTransform.localScale.ToString());
            Assert.True(File.Exists(System.IO.Path.Combine(WWWFile.InstallRoot, path.FilePath)));

            loaded = null;
            // Loading the same path again reads the cached copy; the server still shows only one
            // request.
            tex.SetTexture(path, false, true, ok => loaded = ok);
            Host.Until(() => loaded != null);
            Assert.True(loaded.Value);
            Assert.Single(files.Served);
        }

        [Fact]
        public void FailedOrMissingDownloadFallsBackToTheDefault()
        {
            var fallback = new Texture2D(4, 4);
            bool? loaded = null;
            // A missing file reports false but still shows the fallback and enables the widget.
            tex.SetTexture(Path("missing.png", fallback), false, true, ok => loaded = ok);
            Host.Until(() => loaded != null);
            Assert.False(loaded.Value);
            Assert.Same(fallback, tex.mainTexture);
            Assert.True(tex.enabled);

            tex.mainTexture = null;
            // With no url the call returns null at once and sets the fallback before returning.
            Assert.Null(tex.SetTexture(new TexturePath(new WWWFile.DownloadPath(null, "x", "1", false), fallback), false, true, ok => loaded = ok));
            Assert.Same(fallback, tex.mainTexture);
        }

        [Fact]
        public void TheLastSetTextureWinsAndClearCancels()
        {
            var calls = new List<string>();
            // The second call replaces the first; only its callback runs, and the 30-wide image
            // shows. The extra frames leave time for a late first callback to appear.
            tex.SetTexture(Path("first.png"), false, true, ok => calls.Add("first"));
            tex.SetTexture(Path("wide.png"), false, true, ok => calls.Add("second"));
            Host.Until(() => calls.Count > 0);
            Host.Frames(3);
            Assert.Equal(new[] { "second" }, calls);
            Assert.Equal(30, tex.mainTexture.width);

            tex.SetTexture(Path("third.png"), false, true, ok => calls.Add("third"));
            // Clearing drops the pending third load: the widget stays enabled with no texture, and
            // 20 more frames bring no callback.
            tex.ClearTexture();
            Assert.True(tex.enabled);
            Assert.Null(tex.mainTexture);
            Host.Frames(20);
            Assert.Equal(new[] { "second" }, calls);
        }

        [Fact]
        public void SetTextureFromBuiltInSetsItAtOnce()
        {
            var builtIn = new Texture2D(8, 2);
            var path = Path("wide.png");
            bool? loaded = null;
            tex.SetTexture(path, false, true, ok => loaded = ok);
            // The built-in texture shows at once and sets an 8-wide scale. Waiting until the
            // pending download's versioned file exists, then pumping frames, shows that the
            // download never replaces it and its callback never runs.
            tex.SetTextureFromBuiltIn(builtIn, true);
            Assert.Same(builtIn, tex.mainTexture);
            Assert.True(tex.enabled);
            Assert.Equal(8f, tex.cachedTransform.localScale.x);

            Host.Until(() => File.Exists(WWWFile.MakeVersionPath(path.FilePath)));
            System.Threading.Thread.Sleep(50);
            Host.Frames(3);
            Assert.Same(builtIn, tex.mainTexture);
            Assert.Null(loaded);
        }

        [Theory]
        [InlineData(UIWidget.Pivot.Left, UIWidget.Pivot.Left, -80f, 30f)]
        [InlineData(UIWidget.Pivot.Center, UIWidget.Pivot.Center, -30f, 55f)]
        [InlineData(UIWidget.Pivot.BottomRight, UIWidget.Pivot.TopRight, 20f, 80f)]
        public void CenterLeftRightPlacesEachPivot(UIWidget.Pivot leftPivot, UIWidget.Pivot rightPivot, float posA, float posB)
        {
            var left = Prefab.Instantiate<UIWidget>();
            var right = Prefab.Instantiate<UIWidget>();
            left.cachedTransform.localScale = new Vector3(100, 1, 1);
            right.cachedTransform.localScale = new Vector3(50, 1, 1);
            left.pivot = leftPivot;
            right.pivot = rightPivot;

            // Widths 100 and 50 with padding 10 span 160, centred from -80 to 80. With left pivots
            // the positions are -80 and -80+100+10 = 30. With centre pivots they are -80+50 = -30
            // and 30+25 = 55. With right pivots they are -80+100 = 20 and 80.
            var row = UIExtension.CalculateCenterLeftRight(left, right, 10);
            Assert.Equal((posA, posB), (row.posA, row.posB));
        }
    }
}
