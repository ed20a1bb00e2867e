/*
 * Builds an IngameRenderer from its prefab with fixed arrays, lane geometry and sprite names, then
 * drives it frame by frame through Host.Frames. The tests check note placement, batch filling and
 * sort order, sprite frames, guide alpha, judgements, fever levels, score, shake, gems and cards.
 * A private Scene component runs one begin-render-end cycle in each Update while Play holds an
 * action. Calls inside Play therefore take the per-frame path, while calls outside it act at once.
 * Any Unity log message fails the test at Dispose. IngameLoadingGemDataTests checks parsing, slot
 * lookup and Clear on their own.
 */
using System;
using System.Linq;
using com.quaretra.project.app.view;
using com.quaretra.project.app.view.ingame;
using com.quaretra.project.app.view.scene;
using com.quaretra.project.ngui;
using UnityEngine;
using Xunit;
using JUDGEMENT = com.quaretra.project.app.view.scene.IngameView.JUDGEMENT;
using Note = com.quaretra.project.app.view.scene.IngameView.Note;

namespace Tests
{
    /// <summary>The renderer as the in-game scene runs it: a prefab instance, then frames of BeginRender, Render* and EndRender.</summary>
    public class IngameRendererTests : IDisposable
    {
        /// <summary>
        /// Both clips last half a second. Dress gives them to every Animation, with play as the
        /// default.
        /// </summary>
        private static readonly AnimationClip Clip = new AnimationClip { name = "play", length = 0.5f };
        private static readonly AnimationClip Out = new AnimationClip { name = "out", length = 0.5f };

        private readonly IngameRenderer r;
        /// <summary>
        /// Thirteen tracks, one for each lane, passed to EndRender on each rendered frame.
        /// </summary>
        private readonly IngameView.TrackInfo[] tracks = Enumerable.Range(0, 13).Select(i => new IngameView.TrackInfo()).ToArray();
        /// <summary>
        /// Set only while Play runs. When it is null, Scene.Update skips the renderer completely.
        /// </summary>
        private Action render;
        /// <summary>
        /// Collects every Unity log message; Dispose requires it to stay empty.
        /// </summary>
        private string logged = "";

        /// <summary>
        /// Sits on the renderer's own object, so destroying that object in Dispose removes the
        /// driver as well.
        /// </summary>
        private class Scene : MonoBehaviour
        {
            public Action OnUpdate;

            private void Update()
            {
                OnUpdate();
            }
        }

        public IngameRendererTests()
        {
            Application.logMessageReceived += Log;
            // The arrays are sized before the prefab's objects are filled in: 13 lanes, 4
            // judgements, 5 card effects, 4 fever levels, 3 gem slots and 2 sides.
            r = Prefab.Instantiate<IngameRenderer>(v =>
            {
                v.TouchTracks = new UICache[13];
                v.TouchTrackColors = new UISpriteColor[13];
                v.Guides = new UICache[13];
                v.NoteCoolbombs = new UICache[13];
                v.Judges = new IngameRenderer.JudgeFx[4];
                v.JudgeCardFxs = new UICache[5];
                v.JudgeCardFxAnim = new[] { Clip, Clip, Clip, Clip, Clip };
                v.FeverFxs = new IngameRenderer.FeverFx[4];
                v.GemUI = new IngameRenderer.GemUIData[3];
                v.GemColors = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0) };
                v.Sides = new UICache[2];
                v.SideEffs = new UICache[2];
                v.SideEffsColor = new UISpriteColor[2];
                // Special notes use sprite frames from 36 onward, which the frame test relies on.
                v.SpecialNoteResources = new[] { new IngameRenderer.SpecialNoteResourceData(36, 12) };
                v.TouchTrackOut = v.TopRaveBonusAppear = Clip;
                v.TopRaveBonusDisappear = Out;
                // Note sizes scale from these maxima. At PosAccel01 0.2 a note is 100 × 0.2 = 20
                // wide and 40 × 0.2 = 8 high, and a long middle is 80 × 0.2 = 16 wide.
                v.NoteScaleMaximum = new Vector3(100, 40);
                v.LongNoteScaleMaximum = new Vector3(80, 30);
            }, Dress);
            r.Perspective2dSetting.TopPos = r.Side2dSetting.TopPos = new Vector2(0, 400);
            // Fourteen lane edges at x = -650 + 100·i give 13 lanes that are 100 wide at the
            // bottom. Lane 3 runs from -350 to -250, with its centre at -300.
            r.Perspective2dSetting.Bottoms = Enumerable.Range(0, 14).Select(i => new Vector2(-650 + 100 * i, -400)).ToArray();
            r.Side2dSetting.Bottoms = new[] { new Vector2(-700, -400), new Vector2(700, -400) };
            // Notes and long lines share one atlas and one sorter, so Sorted() lists both batches
            // together.
            r.NoteBatchSprite.atlas = r.LineBatchPolySprite.atlas = r.ObjectAtlas;
            r.NoteBatchSprite.Sorter = r.LineBatchPolySprite.Sorter = r.NoteBatchSorter;
            Array.ForEach(r.FeverFxs, fx => fx.Particle.PolySprite.Sorter = r.ParticleBatchSorter);
            r.NoteBatchSprite.SpriteNames = Enumerable.Range(0, 48).Select(i => "note " + i).ToArray();
            r.LineBatchPolySprite.SpriteNames = new[] { "line 0", "line 1", "line 2" };
            r.gameObject.AddComponent<Scene>().OnUpdate = () =>
            {
                if (render != null)
                {
                    r.BeginRender();
                    render();
                    r.EndRender(tracks);
                }
            };
            // One frame passes with no render action before Clear, so each test starts from a
            // cleared renderer.
            Host.Frames();
            r.Clear();
        }

        /// <summary>What the prefab's author puts on its objects: a sprite and clips.</summary>
        private static void Dress(GameObject go)
        {
            // Every Unity object has a Transform, so an object with one component is bare; Dress
            // gives it a sprite and an Animation.
            if (go.GetComponents<Component>().Length == 1)
            {
                go.AddComponent<UISprite>();
                go.AddComponent<Animation>();
            }
            var animation = go.GetComponent<Animation>();
            if (animation)
            {
                animation.AddClip(Clip, Clip.name);
                animation.AddClip(Out, Out.name);
                animation.clip = Clip;
            }
        }

        private void Log(string condition, string stackTrace, LogType type)
        {
            logged += condition + "\n";
        }

        public void Dispose()
        {
            // The handler is unsubscribed before the assertion, so it does not reach later tests.
            Application.logMessageReceived -= Log;
            UnityEngine.Object.Destroy(r.gameObject);
            // Restores the static life gauge that the fever test lowers.
            IngameView.CurrentLifeGaugeNormalized = 1f;
            Assert.Equal("", logged);
        }

        private void Play(Action calls, int frames = 1)
        {
            // While render is set, each frame calls BeginRender, the action and EndRender. An
            // empty action still runs the begin and end calls.
            render = calls;
            Host.Frames(frames);
            render = null;
        }

        private Note Placed(int id, int tick, bool isLong = false)
        {
            // Each placed note is on lane 3, visible, and has its own LongInfo. It is placed with
            // the same 1000f and 1000 as the placement test.
            var note = new Note { Id = id, ChannelId = 3, Tick = tick, TickCali = tick, IsLongNote = isLong, IsView = true, LongInfo = new IngameView.LongInfo() };
            r.UpdateNotePosition(note, 1000f, 1000);
            return note;
        }

        private (object Batch, int SortOrder, int Frame)[] Sorted()
        {
            var list = r.NoteBatchSorter.UpdateRenderingOrder();
            // Frame is the sprite index for a default sprite cache and -1 for any other cache.
            return list.buffer.Take(list.size).Select(s => ((object)s.Batch, s.SortOrder, (s as UIBatchSprite.DefaultSpriteCache)?.sprIdx ?? -1)).ToArray();
        }

        [Theory]
        [InlineData(false, 20f, 2.0f)]
        [InlineData(true, 16f, 2.5f)]
        public void UpdateNotePositionPlacesTheNoteOnItsLaneWithItsTouchRect(bool longMiddle, float renderWidth, float touchHeight)
        {
            var note = new Note { ChannelId = 3, Tick = 500, TickCali = 500, IsLongNote = longMiddle, IsLongMiddle = longMiddle };
            r.UpdateNotePosition(note, 1000f, 1000);

            // Pos2d lies PosAccel01 of the way from the top point to lane 3's bottom centre: x =
            // 0.2 × (-300) = -60 and y = 400 + 0.2 × (-800) = 240.
            Assert.Equal(0.2f, note.PosAccel01, 4);
            Assert.Equal(-60f, note.Pos2d.x, 3);
            Assert.Equal(240f, note.Pos2d.y, 3);
            Assert.Equal(8f, note.Size2d.y, 3);
            Assert.Equal(renderWidth, note.RenderSize2d.x, 3);
            Assert.Equal(22f, note.TouchRect2d.width, 3);
            // The touch rect is centred on the note's y. Its height is 8 × touchHeight, and its y
            // is 240 minus half that height, for example 240 - 8 = 232 when touchHeight is 2.0.
            Assert.Equal(8f * touchHeight, note.TouchRect2d.height, 3);
            Assert.Equal(240f - 4f * touchHeight, note.TouchRect2d.y, 3);
        }

        [Fact]
        public void RenderNoteAndRenderLongLineFillTheBatchesInSortOrder()
        {
            var head = Placed(1, 100, true);
            head.IsLongStart = true;
            head.LongInfo.IsMiss = true;
            var end = Placed(2, 300, true);
            end.IsLongEnd = true;
            // The head and end share one LongInfo marked as missed, so the head and the line
            // between them draw dark, while the end is judged Perfect.
            end.LongInfo = head.LongInfo;
            end.Judge = JUDGEMENT.Perfect;
            var far = Placed(3, 700);

            Play(() =>
            {
                r.RenderNote(head, 0.0);
                r.RenderLongLine(head, end, 0.0, true);
                r.RenderNote(end, 0.0);
                r.RenderNote(far, 0.0);
            });

            Assert.Equal(8, r.NoteBatchSprite.cols.size);
            Assert.Equal(Color.white, r.NoteBatchSprite.cols[0]);
            Assert.Equal(IngameRenderer.DarkGray, r.NoteBatchSprite.cols[4]);
            // The first vertex belongs to the end, not to the head that was rendered first, so the
            // batch order does not follow the call order.
            Assert.Equal(end.Pos2d.x - 0.5f * end.RenderSize2d.x, r.NoteBatchSprite.verts[0].x, 3);
            Assert.Equal(12, r.LineBatchPolySprite.verts.size);
            // The line takes DarkGray from the shared LongInfo marked as missed.
            Assert.Equal(IngameRenderer.DarkGray, r.LineBatchPolySprite.cols[0]);
        }

        [Fact]
        public void LinesSortBehindEveryNoteAndLaterNotesBehindEarlierOnes()
        {
            var first = Placed(1, 100);
            var later = Placed(5, 200);
            (object Batch, int SortOrder, int Frame)[] sorted = null;

            Play(() =>
            {
                r.RenderNote(first, 0.0);
                r.RenderLongLine(first, later, 0.0, false);
                r.RenderNote(later, 0.0);
                sorted = Sorted();
            });

            Assert.Equal(new object[] { r.LineBatchPolySprite, r.NoteBatchSprite, r.NoteBatchSprite }, sorted.Select(s => s.Batch));
            // Lower orders come first. The line at 9999900 sits below both notes, and the Id 5
            // note at 19999500 sits below the Id 1 note at 19999900.
            Assert.Equal(new[] { 9999900, 19999500, 19999900 }, sorted.Select(s => s.SortOrder));
        }

        [Theory]
        [InlineData(0.5, false, 5)]
        [InlineData(1.0, false, 11)]
        [InlineData(0.5, true, 41)]
        public void TheNoteFrameFollowsBeat01(double beat01, bool special, int frame)
        {
            var note = Placed(1, 100);
            note.IsSpecial = special;
            int drawn = -1;

            Play(() =>
            {
                r.RenderNote(note, beat01);
                drawn = Sorted()[0].Frame;
            });

            Assert.Equal(frame, drawn);
        }

        /// <summary>
        /// Alpha rises linearly from 0 at 0.3 to 1 at 0.8. For example, 0.55 gives (0.55 - 0.3) /
        /// 0.5 = 0.5, and 0.9 stays at 1, while 0.2 and 1.2 hide the guide.
        /// </summary>
        [Theory]
        [InlineData(0.2f, 0f, false)]
        [InlineData(0.55f, 0.5f, true)]
        [InlineData(0.9f, 1f, true)]
        [InlineData(1.2f, 0f, false)]
        public void TheGuideAlphaRampsFromPoint3ToPoint8(float accel, float alpha, bool shown)
        {
            r.RenderNoteGuide(new Note { ChannelId = 4, PosAccel01 = accel });

            Assert.Equal(alpha, r.Guides[4].sprite.alpha, 4);
            Assert.Equal(shown, r.Guides[4].gameObject.activeSelf);
        }

        [Fact]
        public void GuidesCoolbombsJudgementsAndComboPlayAndAMissHidesTheCardEffect()
        {
            var hit = new Note { ChannelId = 4, PosAccel01 = 0.55f, Judge = JUDGEMENT.Perfect };
            var miss = new Note { ChannelId = 5, Judge = JUDGEMENT.Miss };

            Play(() =>
            {
                r.RenderNoteGuide(hit);
                // A second guide on lane 4 at 0.4, which alone would give 0.2, leaves the 0.5
                // already set in the frame.
                r.RenderNoteGuide(new Note { ChannelId = 4, PosAccel01 = 0.4f });
                r.RenderCoolbomb(hit, true);
                // A Perfect judgement with combo 12 uses Judges[2] and shows its combo; a Miss
                // uses Judges[0].
                r.RenderJudgement(hit, 12, true);
            });
            Assert.Equal(0.5f, r.Guides[4].sprite.alpha, 4);
            Assert.True(r.NoteCoolbombs[4].animation.isPlaying);
            Assert.True(r.Judges[2].Text.gameObject.activeSelf && r.Judges[2].Combo.gameObject.activeSelf);
            Assert.Equal(12u, r.Judges[2].ComboNum.Value);
            Assert.True(r.JudgeCardFxBase.gameObject.activeSelf);

            // A miss hides the card effect and the Perfect entry's combo.
            Play(() => r.RenderJudgement(miss, 0, true));
            Assert.False(r.JudgeCardFxBase.gameObject.activeSelf);
            Assert.True(r.Judges[0].Text.gameObject.activeSelf);
            Assert.False(r.Judges[2].Combo.gameObject.activeSelf);

            // Forty empty frames let the half-second clips finish, after which the coolbomb and
            // the miss text are turned off.
            Play(() => { }, 40);
            Assert.False(r.NoteCoolbombs[4].gameObject.activeSelf || r.Judges[0].Text.gameObject.activeSelf);
        }

        [Fact]
        public void FeverLevelsGoUpAndDownWithTheirFadesRaveBonusAndSiren()
        {
            // Reaching level 3 focuses it, starts its fade, fills levels 1 and 2, and shows the
            // top rave bonus. Its particle batch holds four vertices per particle.
            Play(() => r.RenderFeverAndLifeGauge(3, 0.5f, false));
            Assert.True(r.FeverFxs[3].IsFocused && r.FeverFxs[3].IsFade);
            Assert.Equal(new[] { 1f, 1f }, new[] { r.FeverFxs[1].Gauge.Value, r.FeverFxs[2].Gauge.Value });
            Assert.True(r.TopRaveBonusBase.gameObject.activeSelf && r.IsShowTopRaveBonus);
            Assert.Equal(4 * r.FeverFxs[3].Particle.Count, r.FeverFxs[3].Particle.PolySprite.verts.size);

            // After 100 frames the fade is over, the background is fully opaque, and level 3's
            // gauge shows the given 0.5.
            Play(() => r.RenderFeverAndLifeGauge(3, 0.5f, false), 100);
            Assert.False(r.FeverFxs[3].IsFade);
            Assert.Equal(1f, r.FeverFxs[3].ColorBgsColor.ForceAlpha);
            Assert.Equal(0.5f, r.FeverFxs[3].Gauge.Value);

            // Dropping to level 1 empties levels 2 and 3, turns off level 3's background and hides
            // the rave bonus.
            Play(() => r.RenderFeverAndLifeGauge(1, 0.5f, false), 100);
            Assert.False(r.FeverFxs[3].IsFocused || r.FeverFxs[2].IsFocused || r.IsShowTopRaveBonus);
            Assert.Equal(new[] { 0f, 0f }, new[] { r.FeverFxs[2].Gauge.Value, r.FeverFxs[3].Gauge.Value });
            Assert.False(r.FeverFxs[3].ColorBgs.gameObject.activeSelf);
            Assert.True(r.FeverFxs[1].IsFocused && r.FeverFxs[1].ColorBgs.gameObject.activeSelf);

            // The siren follows the static life gauge: it plays at 0.3 and is turned off at 0.5.
            IngameView.CurrentLifeGaugeNormalized = 0.3f;
            Play(() => r.RenderFeverAndLifeGauge(1, 0.3f, false));
            Assert.True(r.GaugeSiren.animation.isPlaying);
            IngameView.CurrentLifeGaugeNormalized = 0.5f;
            Play(() => r.RenderFeverAndLifeGauge(1, 0.5f, false));
            Assert.False(r.GaugeSiren.gameObject.activeSelf);
        }

        [Fact]
        public void ScoreCountsUpTheMissShakeSettlesAtZeroAndTheSideBallsMove()
        {
            // The score counts up across frames instead of jumping. After 8 frames it lies between
            // 300 and 700, and after 18 it reaches 1000.
            Play(() => r.RenderTopView(1000));
            Play(() => { }, 7);
            Assert.InRange(r.TopScore.Value, 300u, 700u);
            Play(() => { }, 10);
            Assert.Equal(1000u, r.TopScore.Value);

            // The shake starts at -10, swings positive on the next frame, and settles at 0 within
            // 40 more frames.
            Play(() => r.PlayMissShake());
            Assert.Equal(-10f, r.MissShakeAnimTrans.localPosition.x);
            Play(() => { });
            Assert.True(r.MissShakeAnimTrans.localPosition.x > 0f);
            Play(() => { }, 40);
            Assert.False(r.IsMissShakeAnimPlaying);
            Assert.Equal(0f, r.MissShakeAnimTrans.localPosition.x);

            // Over 30 frames of RenderSide the left ball moves, and the animation of SideEffs[1]
            // stands at the given 0.5.
            Play(() => r.RenderSide(0.5f));
            Vector3 left = r.SideBallLeftTrans.localPosition;
            Play(() => r.RenderSide(0.5f), 30);
            Assert.NotEqual(left.y, r.SideBallLeftTrans.localPosition.y);
            Assert.Equal(0.5f, r.SideEffs[1].defaultAnimState.normalizedTime, 3);
        }

        [Fact]
        public void GemUiRaveCompleteMissionTierColourAndCardsShowWhatTheyAreGiven()
        {
            // Called outside Play, these setters act at once. Gem slot 1 gets colour 2 with the
            // wave effect, so only the wave animation runs, tinted with GemColors[2].
            r.ShowGemUI(2, 1, IngameRenderer.GEM_EFFECT_TYPE.Wave);
            IngameRenderer.GemUIData gem = r.GemUI[1];
            Assert.Equal("nsi3", gem.Sprite.sprite.sprite.name);
            Assert.True(gem.Base.gameObject.activeSelf && gem.WaveAnimBase.animation.isPlaying && !gem.RainbowAnimBase.gameObject.activeSelf);
            Assert.Equal(r.GemColors[2], gem.WaveColor2.color);

            // A negative rave bonus shows as 0.
            r.PlayRaveComplete(-5);
            Assert.True(r.TopScoreBase.animation.isPlaying && r.TopScoreRaveBonusBase.gameObject.activeSelf);
            Assert.Equal(0u, r.TopScoreRaveBonus.Value);

            r.SetTopMission(3);
            Assert.True(r.TopMissionBase.gameObject.activeSelf);
            Assert.Equal(3u, r.TopMission.Value);
            // Zero hides the mission display.
            r.SetTopMission(0);
            Assert.False(r.TopMissionBase.gameObject.activeSelf);

            // Tier 3 takes CardTierColors[4] for the bottom bar and turns on the gold bottom.
            r.SetCardTierColor(3);
            Assert.Equal(r.CardTierColors[4], r.BottomBar.sprite.color);
            Assert.True(r.CardBottomGold.gameObject.activeSelf);
            Assert.Equal("Main_side light_S", r.SideBallRight.sprite.sprite.name);

            r.LoadCardSprites(3);
            // After LoadCardSprites, these arguments select image c2, frame colour
            // CardTierColors[1] and the Small_B star.
            r.ResetCardImage(2, 0, 1, 0, -1, 0, 1, 0, 0);
            Assert.Equal("c2", r.CardFront.Image.sprite.sprite.name);
            Assert.Equal(r.CardTierColors[1], r.CardFront.Frame.sprite.color);
            Assert.Equal("Small_B", r.CardFront.Star.sprite.sprite.name);
            // The card change runs over frames: it has not ended right after PlayCardChange, and
            // it has ended after 40 frames.
            r.PlayCardChange();
            Assert.False(r.IsPlayCardChangeEnd());
            Host.Frames(40);
            Assert.True(r.IsPlayCardChangeEnd());
        }
    }

    public class IngameLoadingGemDataTests
    {
        [Fact]
        public void ParseFindsTheFirstItemOfASlotAndClearDeactivatesAll()
        {
            // Slot 2 holds codes 1 and 2, and slot 5 holds code 3; the item with code 2 has no
            // isActive.
            var data = IngameLoadingGemData.Parse("[{\"code\":1,\"slot\":2,\"isActive\":true},{\"code\":2,\"slot\":2},{\"code\":3,\"slot\":5,\"isActive\":true}]");

            // Find returns the first item in a slot, here code 1 over code 2, and returns null for
            // an empty slot.
            Assert.Equal(1, data.Find(2).code);
            Assert.Equal(3, data.Find(5).code);
            Assert.Null(data.Find(4));
            data.Clear();
            // After Clear every parsed item is inactive, including those that were active before.
            Assert.All(data.Items, item => Assert.False(item.isActive));
        }
    }
}
