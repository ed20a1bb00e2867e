/*
 * A generic base builds a view of type T from its prefab, dresses each object through Dress unless
 * a test gives its own dressing, and records each event the view raises as (id, object). Dispose
 * stops the image server and destroys the view. Image builds download paths to the local server,
 * with a Guid in each cache name. The derived classes each test one view: EntryView's two
 * animations, TopView's static refresh calls, CardBookView's texts and layout, HelpView's paged
 * scroller and tabs, and UpdateNoticeCellView's reused image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using com.quaretra.project.app.control.based;
using com.quaretra.project.app.view;
using com.quaretra.project.app.view.main;
using com.quaretra.project.app.view.scene;
using com.quaretra.project.app.view.sub;
using EnhancedUI.EnhancedScroller;
using Ext.Unity3D.Cdn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>A view made as its prefab, its events kept, and PNGs served.</summary>
    public abstract class UguiViewTests<T> : IDisposable where T : MonoBehaviour
    {
        /// <summary>
        /// Every Animation gets both clips, with count as the default; the ticket test watches
        /// which clip is current.
        /// </summary>
        private static readonly AnimationClip Count = new AnimationClip { name = "count", length = 0.1f };
        private static readonly AnimationClip Minus = new AnimationClip { name = "minus", length = 0.2f };

        private readonly ImageServer files = new ImageServer();
        protected readonly List<(int, GameObject)> events = new List<(int, GameObject)>();
        protected readonly T view;

        protected UguiViewTests(Action<T> setup = null, Action<GameObject> dress = null)
        {
            // The listener is attached only when T is a View; other types record no events.
            view = Prefab.Instantiate<T>(setup, dress ?? Dress);
            (view as View)?.Listener = (sender, eventId, go) => events.Add((eventId, go));
        }

        public void Dispose()
        {
            files.Dispose();
            UnityEngine.Object.Destroy(view.gameObject);
        }

        /// <summary>What the prefab's author puts on its objects: a RectTransform, a fitter on a text, a button and clips.</summary>
        protected static void Dress(GameObject go)
        {
            // An object whose only component is its Transform gets an Animation and a Selectable.
            if (go.GetComponents<Component>().Length == 1)
            {
                go.AddComponent<Animation>();
                go.AddComponent<Selectable>();
            }
            // Adding a RectTransform replaces the plain Transform, which the layout tests need.
            if (!go.GetComponent<RectTransform>())
            {
                go.AddComponent<RectTransform>();
            }
            if (go.GetComponent<Text>())
            {
                // Texts get a ContentSizeFitter, so their rects follow their text; the centring
                // tests measure those rects.
                go.AddComponent<ContentSizeFitter>();
            }
            var animation = go.GetComponent<Animation>();
            if (animation)
            {
                animation.AddClip(Count, Count.name);
                animation.AddClip(Minus, Minus.name);
                animation.clip = Count;
            }
        }

        protected WWWFile.DownloadPath Image(string name) => new WWWFile.DownloadPath(files.Root + name, "test/" + name + Guid.NewGuid(), "1", false);

        /// <summary>
        /// Names are looked up as they stand, including those that end in ".gameObject".
        /// </summary>
        protected GameObject Find(string name) => view.transform.Find(name).gameObject;

        protected string Shown(string name) => Find(name).GetComponent<Text>().text;
    }

    public class EntryViewTests : UguiViewTests<EntryView>
    {
        [Fact]
        public void PlayShowsFenmevanThenPartnerRaisingTheEndOfEachOnce()
        {
            var fenmevan = Find("fenmevan.gameObject");
            var partner = Find("partner.gameObject");
            Assert.False(view.Play);

            // Starting play shows fenmevan with its animation running and partner hidden.
            view.Play = true;
            Assert.True(fenmevan.activeSelf && fenmevan.GetComponent<Animation>().isPlaying && !partner.activeSelf);
            // The first event swaps them: partner plays and fenmevan is hidden.
            Host.Until(() => events.Count > 0);
            Assert.True(partner.GetComponent<Animation>().isPlaying && !fenmevan.activeSelf);

            Host.Until(() => events.Count > 1);
            // Twenty more frames show that each end event is raised only once, in order, and that
            // Play then turns itself off.
            Host.Frames(20);
            Assert.Equal(new[] { EntryView.EVENT.DoneFenmevan, EntryView.EVENT.DonePartner }, events.Select(e => (EntryView.EVENT)e.Item1));
            Assert.False(view.Play || partner.GetComponent<Animation>().isPlaying);
        }
    }

    public class TopViewTests : UguiViewTests<TopView>
    {
        private static readonly Sprite Trophy = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 50, 36), Vector2.zero);

        /// <summary>
        /// Each SpritesComponent gets null and Trophy as its sprites; one frame runs before each
        /// test.
        /// </summary>
        public TopViewTests() : base(null, go =>
        {
            Dress(go);
            go.GetComponent<SpritesComponent>()?.Sprites = new[] { null, Trophy };
        })
        {
            Host.Frames();
        }

        [Fact]
        public void RefreshShowsEachValue()
        {
            TopView.RefreshNickname("mika");
            TopView.RefreshDiamond(12345, 99999);
            TopView.RefreshRhythmPoint(1500, 9999);
            TopView.RefreshHeadphone(3, 5, true);
            TopView.RefreshRemainingTime(new DateTime(1, 1, 1, 1, 5, 9));
            // League 1 picks the second sprite, and the trophy image takes the sprite's 50×36 rect
            // as its size.
            TopView.RefreshLeague(1, "Silver");

            string[] texts = { "nickname", "diamond", "rhythmPoint", "headphone", "remainingTime", "className" };
            // Counts get thousands separators; the time shows minutes and seconds, so 1:05:09
            // reads "05:09".
            Assert.Equal(new[] { "mika", "12,345", "1,500", "3", "05:09", "Silver" }, texts.Select(Shown));
            var trophy = Find("trophy").GetComponent<Image>();
            Assert.Equal((Trophy, "(50.0, 36.0)"), (trophy.sprite, trophy.rectTransform.sizeDelta.ToString()));
        }

        [Fact]
        public void CountsAboveTheMaxShowTheMax()
        {
            // 1200 over a maximum of 999 shows 999, 10001 over 10000 shows 10,000, and 6 over 5
            // shows 5.
            TopView.RefreshDiamond(1200, 999);
            TopView.RefreshRhythmPoint(10001, 10000);
            TopView.RefreshHeadphone(6, 5, false);
            Assert.Equal(new[] { "999", "10,000", "5" }, new[] { "diamond", "rhythmPoint", "headphone" }.Select(Shown));
        }

        [Fact]
        public void ProfileAndEmblemLoadTheirImagesAndIsDoneWaitsForTheEmblem()
        {
            TopView.RefreshProfile(Image("wide.png"));
            TopView.RefreshEmblem(Image("emblem.png"));
            // IsDone stays false until the emblem has loaded.
            Assert.False(view.IsDone);

            var face = Find("profile").GetComponent<RawImage>();
            var emblem = Find("emblem").GetComponent<RawImage>();
            Host.Until(() => view.IsDone && face.enabled);
            // The profile shows the 30-wide image; the emblem shows a 10-wide image and keeps a
            // scale of 1.
            Assert.Equal((30, 10, 1f), (face.texture.width, emblem.texture.width, emblem.transform.localScale.x));
        }

        [Fact]
        public void ConsumeTicketCountsThenShowsTheNumberWithTheMinusClip()
        {
            TopView.RefreshHeadphone(4, 5, false);
            bool called = false;
            TopView.PlayConsumeTicket(3, () => called = true);
            var clips = Find("headphoneAnim").GetComponent<Animation>();
            // The old value 4 stays while the count clip plays; once the minus clip starts it
            // shows 3, and the callback waits for minus to stop.
            Host.Frames(3);
            Assert.True(clips.clip.name == "count" && Shown("headphone") == "4");
            Host.Until(() => clips.clip.name == "minus");
            Assert.True(clips.isPlaying && Shown("headphone") == "3" && !called);
            Host.Until(() => called);
            Assert.False(clips.isPlaying);
        }

        [Fact]
        public void ButtonsRaiseTheirEventsAndTouchLockShowsTheLock()
        {
            view.OnInfo(view.gameObject);
            view.OnDiamond(null);
            view.OnRhythmPoint(null);
            view.OnHeadphone(null);
            // OnInfo passes on the object it is given; the other buttons pass null.
            Assert.Equal(new[] { ((int)TopView.EVENT.Info, view.gameObject), (1, null), (2, null), ((int)TopView.EVENT.Headphone, null) }, events);

            // The lock object is hidden until TouchLockEnable is set.
            Assert.False(TopView.TouchLockEnable || Find("touchLock.gameObject").activeSelf);
            TopView.TouchLockEnable = true;
            Assert.True(TopView.TouchLockEnable && Find("touchLock.gameObject").activeSelf);
        }

        [Fact]
        public void AfterDestroyTheStaticCallsDoNothing()
        {
            // Once the view is destroyed, PlayConsumeTicket still runs its callback at once, the
            // other calls change nothing, and TouchLockEnable stays false.
            UnityEngine.Object.Destroy(view.gameObject);
            bool called = false;
            TopView.PlayConsumeTicket(3, () => called = true);
            TopView.RefreshNickname("ren");
            TopView.TouchLockEnable = true;
            Assert.True(called && !TopView.IsOpened && !TopView.TouchLockEnable);
        }
    }

    public class CardBookViewTests : UguiViewTests<CardBookView>
    {
        private RectTransform Rect(string name) => (RectTransform)Find(name).transform;

        /// <summary>The row of a, padding and b spans as far left of 0 as right.</summary>
        private static void Centred(RectTransform a, RectTransform b, float padding)
        {
            // Checked to three decimals: the left edge of a and the right edge of b sum to 0, and
            // the gap between them equals the padding.
            Assert.Equal(0f, a.localPosition.x + a.rect.xMin + b.localPosition.x + b.rect.xMax, 3);
            Assert.Equal(padding, b.localPosition.x + b.rect.xMin - a.localPosition.x - a.rect.xMax, 3);
        }

        [Fact]
        public void SetFillsTheTextsAndCentresEachPair()
        {
            // Sizes are given to the bases and the icon, so each pair has a width to centre.
            Rect("othersProfileBase.gameObject").sizeDelta = new Vector2(60, 60);
            Rect("bestStatusBase.gameObject").sizeDelta = new Vector2(50, 50);
            Rect("collectionIcon").sizeDelta = new Vector2(40, 40);
            view.SetOthers(null, "{0}'s book", "mika");
            view.SetBest("Best", "Guilty Kiss", new CardBookStatusView.Param { count = 3, maxCount = 9 });
            view.SetCollection("Cards", "{0}/{1}", 12, 80);

            string[] texts = { "othersNickname", "bestHeader", "bestGroupName", "bestStatus", "collectionHeader", "collectionCount" };
            Assert.Equal(new[] { "mika's book", "Best", "Guilty Kiss", "3/9", "Cards", "12/80" }, texts.Select(Shown));
            // After SetOthers the inventory button cannot be used.
            Assert.False(view.BtnInventory.Interactable);
            Centred(Rect("othersProfileBase.gameObject"), Rect("othersNickname"), 10);
            // The three pairs are centred with paddings of 10, 36 and 15; the best header lines up
            // with the group name.
            Centred(Rect("bestStatusBase.gameObject"), Rect("bestGroupName"), 36);
            Assert.Equal(Rect("bestGroupName").localPosition.x, Rect("bestHeader").localPosition.x);
            Centred(Rect("collectionIcon"), Rect("collectionCount"), 15);
        }

        [Fact]
        public void HideHidesWhatShowRestores()
        {
            string[] scaled = { "bestBase.gameObject", "collectionBase.gameObject", "btnInventory.gameObject", "othersBase.gameObject", "header", "groupView" };
            string[] switched = { "shadow.gameObject", "btnAllCard.gameObject", "btnBack.gameObject" };
            // Joins the x scale of the six scaled objects, then 1 or 0 for whether each switched
            // object is active.
            Func<string> state = () => string.Join(" ", scaled.Select(n => Rect(n).localScale.x).Concat(switched.Select(n => Find(n).activeSelf ? 1f : 0f)));

            view.Hide();
            Assert.Equal("0 0 0 0 0 0 0 0 0", state());
            view.Show();
            Assert.Equal("1 1 1 1 1 1 1 1 1", state());
        }

        [Fact]
        public void EachButtonRaisesItsEvent()
        {
            view.OnInventory();
            view.OnClickAllCard(null);
            view.OnBestGroup(null);
            view.OnBack(view.gameObject);
            // OnBack raises the shared SYSTEM_EVENT.Back and passes on its object.
            Assert.Equal(new[] { ((int)CardBookView.EVENT.Inventory, null), (1, null), (2, null), ((int)SYSTEM_EVENT.Back, view.gameObject) }, events);
        }

        [Theory]
        [InlineData(0f, 0f, -80f, 30f)]
        [InlineData(0.5f, 0.5f, -30f, 55f)]
        [InlineData(1f, 1f, 20f, 80f)]
        public void RectTransformsCentreByTheirPivots(float leftPivot, float rightPivot, float posA, float posB)
        {
            // The icon is 50 wide scaled by 2, so the row is 100, 10 and 50, as in the widget
            // test. Only the pivot's x moves the positions: 0 gives -80/30, 0.5 gives -30/55 and 1
            // gives 20/80.
            var left = Rect("collectionIcon");
            var right = Rect("collectionCount");
            left.sizeDelta = right.sizeDelta = new Vector2(50, 10);
            left.localScale = new Vector3(2, 1, 1);
            left.pivot = new Vector2(leftPivot, 0);
            right.pivot = new Vector2(rightPivot, 1);

            var row = left.CalculateCenterLeftRight(right, 10);
            Assert.Equal((posA, posB), (row.posA, row.posB));
        }
    }

    public class HelpViewTests : UguiViewTests<HelpView>
    {
        private readonly List<Texture2D> pages = Enumerable.Range(1, 3).Select(n => new Texture2D(n, n)).ToList();
        private readonly List<int> jumps = new List<int>();

        public HelpViewTests() : base(v =>
        {
            // As the inspector sets them: tabs wired to OnValueChanged, the cell prefab, the page width.
            var tabs = new[] { "tab0", "tab1" }.Select(name => new GameObject(name).AddComponent<Toggle>()).ToList();
            // Each tab calls OnValueChanged with itself, as the inspector wiring would.
            tabs.ForEach(tab => tab.onValueChanged.AddListener(on => v.OnValueChanged(tab)));
            var cell = Prefab.Instantiate<HelpItemView>();
            tabs.ForEach(tab => tab.transform.SetParent(v.transform));
            cell.transform.SetParent(v.transform);
            var fields = new Dictionary<string, object> { ["toggles"] = tabs, ["cellViewPrefab"] = cell, ["itemSize"] = 300f };
            foreach (var field in fields)
            {
                // The fields are private, so they are set by reflection on HelpView by name.
                typeof(HelpView).GetField(field.Key, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(v, field.Value);
            }
        })
        {
            // Records each page index reached; a short pageTime keeps the tweens brief.
            view.PageJumpComplete = jumps.Add;
            view.GetComponentInChildren<EnhancedScroller>().pageTime = 0.1f;
            Host.Frames();
        }

        /// <summary>
        /// Only active cells count; inactive ones are recycled.
        /// </summary>
        private Transform[] Cells() => Find("scroller").transform.Cast<Transform>().Where(cell => cell.gameObject.activeSelf).ToArray();

        [Fact]
        public void SetDataShowsOnePageATextureFromTheFirst()
        {
            view.SetData(pages);
            // One cell per page, named 0 to 2 and holding the pages' textures in order; the first
            // starts at x 0.
            Assert.Equal(new[] { "0", "1", "2" }, Cells().Select(cell => cell.name));
            Assert.Equal(pages, Cells().Select(cell => cell.GetComponent<RawImage>().texture));
            Assert.Equal(0f, Cells()[0].localPosition.x);
        }

        [Fact]
        public void RightAndLeftMoveAPageWrappingAroundAtEitherEnd()
        {
            view.SetData(pages);
            view.OnRight(null);
            // The move is tweened, so no jump is reported in its first frames.
            Host.Frames(2);
            Assert.Empty(jumps);
            Host.Until(() => jumps.Count == 1);
            foreach (var move in new Action<GameObject>[] { view.OnLeft, view.OnLeft, view.OnRight })
            {
                int count = jumps.Count;
                move(null);
                Host.Until(() => jumps.Count > count);
            }
            Host.Frames(10);
            // From page 0, right goes to 1 and left to 0; left again wraps to 2, and right wraps
            // back to 0.
            Assert.Equal(new[] { 1, 0, 2, 0 }, jumps);
            Assert.Equal(-150f, Cells()[0].localPosition.x);

            // A swipe snaps to the last page; left goes on from there.
            view.GetComponentInChildren<EnhancedScroller>().JumpToDataIndex(2, 0f, 0f, true, EnhancedScroller.TweenType.immediate, 0f, null);
            view.OnLeft(null);
            Host.Until(() => jumps.Count == 6);
            Assert.Equal(new[] { 2, 1 }, jumps.Skip(4));
        }

        [Fact]
        public void TabsRaiseSelectOnlyAfterStartUpAndBackRaisesTheSystemBack()
        {
            // Tab 0 is on from start-up without raising an event; only a later change raises
            // Select with the tab that turned on.
            Assert.True(Find("tab0").GetComponent<Toggle>().isOn);
            Assert.Empty(events);
            Find("tab1").GetComponent<Toggle>().isOn = true;
            view.OnBack(null);
            Assert.Equal(new[] { ((int)HelpView.EVENT.Select, Find("tab1")), ((int)SYSTEM_EVENT.Back, null) }, events);
        }
    }

    public class UpdateNoticeCellViewTests : UguiViewTests<UpdateNoticeCellView>
    {
        /// <summary>
        /// The description is the header plus " notes".
        /// </summary>
        private void SetItem(string image, string header) => view.SetItem(new UpdateNoticeCellView.Params { imagePath = Image(image), header = header, description = header + " notes" });

        [Fact]
        public void SetItemReplacesWhatAReusedCellShowed()
        {
            var image = Find("image").GetComponent<RawImage>();
            SetItem("wide.png", "Ver 1.1");
            Host.Until(() => image.enabled);
            Assert.Equal(30, image.texture.width);

            // The next item clears and hides the image at once and shows its own texts. When a
            // slow image is followed by a quick one, the slow one arriving later does not replace
            // it: after the extra wait the image is still the 10-wide one.
            SetItem("slow-wide.png", "Ver 1.2");
            SetItem("small.png", "Ver 1.3");
            Assert.True(image.texture == null && !image.enabled);
            Assert.Equal(("Ver 1.3", "Ver 1.3 notes"), (Shown("header"), Shown("description")));
            Host.Until(() => image.enabled);
            Task.Delay(300).Wait();
            Host.Frames(3);
            Assert.Equal(10, image.texture.width);
        }
    }
}
