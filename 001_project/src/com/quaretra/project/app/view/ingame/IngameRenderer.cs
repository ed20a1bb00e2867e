/*
 * Draws the play screen. It projects each note into 2D through Perspective2dSettings, batches note
 * sprites and long-note ribbons, and drives the judgement, coolbomb, fever, gauge, score,
 * side-ball and card effects through UICache objects. Awake wires up and initialises child
 * components once, and Clear resets them for a new play. Each frame the caller runs BeginRender,
 * then UpdateNotePosition and the Render methods for each note, then EndRender; LateUpdate
 * finishes fever fades and particles only on frames where BeginRender ran. FeverFxSelected picks
 * the sprite ranges that notes and ribbons draw from, so a fever level must be set before any note
 * is drawn.
 */
using UnityEngine;
using System.Text;
using Ext.Unity3D;
using com.quaretra.project.app.view.scene;
using com.quaretra.project.ngui;
using Ext.Collection.AntiGC;

namespace com.quaretra.project.app.view.ingame
{
    public class IngameRenderer : MonoBehaviour
    {
        //コンポーネント
        public UIPanel MainPanel;
        /// <summary>
        /// Source of the two guide sprites that Awake looks up by name.
        /// </summary>
        public UIAtlas ObjectAtlas;
        /// <summary>
        /// Activated or deactivated in Awake according to IngameView.EnableHud.
        /// </summary>
        public UICache HudBase;
        /// <summary>
        /// Holds the four gem icons that Awake loads into GemUISprites.
        /// </summary>
        public UIAtlas HudAtlas;

        //背景
        public UITexture BG;

        //ノーツ
        public UIBatchSpriteSorter NoteBatchSorter;
        /// <summary>
        /// Its SpriteNames table holds the note animation frames; RenderNote picks 12 consecutive
        /// entries starting at a fever-level or special-note base index.
        /// </summary>
        public UIBatchSprite NoteBatchSprite;
        /// <summary>
        /// Draws long-note ribbons; RenderLongLine reads three consecutive UVSets starting at
        /// FeverFxSelected.LongLineIndex.
        /// </summary>
        public UIBatchPolySprite LineBatchPolySprite;
        /// <summary>
        /// RenderNote skips notes whose Pos01 is below this value. Example: with viewDuration 1000,
        /// a note 400 ticks behind the view top has Pos01 0.4 and is not drawn at the default 0.5.
        /// </summary>
        public float NoteCutOut = 0.5f;
        /// <summary>
        /// Same cut as NoteCutOut, tested by RenderLongLine against the Pos01 of the note the
        /// ribbon starts from.
        /// </summary>
        public float LineCutOut = 0.5f;
        /// <summary>
        /// Indexed by slot in SetupSpecialNoteAnimations and by note.SpecialType in RenderNote.
        /// </summary>
        public SpecialNoteResourceData[] SpecialNoteResources;

        //ジェム
        public GemUIData[] GemUI;
        /// <summary>
        /// Filled with four sprites in Awake and indexed by gemType in ShowGemUI, so gemType must
        /// be 0 to 3.
        /// </summary>
        UIAtlas.Sprite[] GemUISprites;
        /// <summary>
        /// Indexed by gemType like GemUISprites, and read only for the Wave effect.
        /// </summary>
        public Color[] GemColors;

        [System.Serializable]
        public class SpecialNoteResourceData
        {
            /// <summary>
            /// First of the 12 SpriteNames slots that this special-note animation occupies.
            /// </summary>
            public int StartIndex;
            public int MaxNum;
            public SpecialNoteResourceData(int startIndex, int maxNum) { this.StartIndex = startIndex; this.MaxNum = maxNum; }
        }

        [System.Serializable]
        public class GemUIData
        {
            /// <summary>
            /// Enabled by ShowGemUI for the Wave and Rainbow effects; Clear disables it for every
            /// slot.
            /// </summary>
            public UICache Base;
            public UICache SpriteAnimBase;
            /// <summary>
            /// Its sprite is swapped to the gem icon on every ShowGemUI call, whatever the effect
            /// type.
            /// </summary>
            public UICache Sprite;
            public UICache WaveAnimBase;
            public UISprite WaveColor1;
            public UISprite WaveColor2;
            public UICache RainbowAnimBase;
        };

        //パーティクルバッチ
        public UIBatchSpriteSorter ParticleBatchSorter;

        //　ノーツ演出設定
        public Vector3 NoteScaleMaximum;
        /// <summary>
        /// Used instead of NoteScaleMaximum for the drawn size of long-note middles and ends; taps
        /// and long starts use NoteScaleMaximum.
        /// </summary>
        public Vector3 LongNoteScaleMaximum;
        /// <summary>
        /// Maps normalized note positions to accelerated positions and then to lane points on
        /// screen. It also supplies TopPos, where a ribbon ends when its next note is culled.
        /// </summary>
        public Perspective2dSettings Perspective2dSetting;
        /// <summary>
        /// One entry per channel, indexed by note.ChannelId or by the held channel id.
        /// </summary>
        public UICache[] NoteCoolbombs;

        //演出
        public UICache TargetBarAnimObj;

        [System.Serializable]
        public class JudgeFx
        {
            public UICache Text;
            /// <summary>
            /// May have no game object; each use in this class checks for that before touching it.
            /// </summary>
            public UICache Combo;
            public UINumber ComboNum;
        }
        //判定演出
        public JudgeFx[] Judges;
        //Fever中に使用するComboの数字--ここでしか見ないように
        public UINumber ComboSuperNum;
        //カード増加エフェクト配列
        public UICache JudgeCardFxBase;
        /// <summary>
        /// Parallel to JudgeCardFxs and indexed by IngameView.CurrentCardTier + 1, so tier -1
        /// selects entry 0.
        /// </summary>
        public AnimationClip[] JudgeCardFxAnim;
        /// <summary>
        /// Built in Awake from JudgeCardFxBase's animation, one state per clip, looked up by clip
        /// name.
        /// </summary>
        AnimationState[] JudgeCardFxAnimState;
        /// <summary>
        /// When the card effect plays, only the entry for the current tier is left active.
        /// </summary>
        public UICache[] JudgeCardFxs;
        //演出：MISS音に合わせて横揺れ
        public Transform MissShakeAnimTrans;
        /// <summary>
        /// Peak horizontal offset, reached at the start of a shake.
        /// </summary>
        public float MissShakeAnimPower = 10.0f;
        /// <summary>
        /// Exponent applied to the remaining-time ratio; higher values make the swing die out
        /// sooner.
        /// </summary>
        public float MissShakeAnimAccel = 2.0f;
        /// <summary>
        /// Length of one shake in seconds. It is also the divisor of the falloff ratio in
        /// RenderMissShake.
        /// </summary>
        public float MissShakeAnimSec = 0.5f;
        /// <summary>
        /// Counted down by Time.deltaTime in RenderMissShake; a value above zero means a shake is
        /// running.
        /// </summary>
        public float MissShakeAnimSecRemain;
        public bool IsMissShakeAnimPlaying
        {
            get
            {
                return 0.0f < MissShakeAnimSecRemain;
            }
        }

        /// <summary>
        /// Played while IngameView.CurrentLifeGaugeNormalized is below 0.3334 and stopped
        /// otherwise.
        /// </summary>
        public UICache GaugeSiren;

        //演出カードボーナス
        [System.Serializable]
        public class CardBonusData
        {
            public UICache Obj;
            public UINumber Num;
            public UISpriteColor Color;
        }

        /// <summary>
        /// Shown by RenderCardBonus in the current tier's font colour, and handed to
        /// AnimationAutoHide on every EndRender.
        /// </summary>
        public CardBonusData CardBonus;

        //カード
        public UICache CardBase;
        [HideInInspector]
        public UIAtlas.Sprite[] CardStarSprites;
        /// <summary>
        /// RenderJudgement checks this card's parent X scale; the tier card effect plays only when
        /// that scale is exactly 1.
        /// </summary>
        public IngameCardObject CardFront;
        public IngameCardObject CardRear;
        public IngameCardObject CardTemp;

        //TierColor
        [HideInInspector]
        public Color CurrentTierColor;
        /// <summary>
        /// The current tier colours are copied from the CardTierColors arrays by SetCardTierColor;
        /// CurrentTierColorFont also tints the card bonus number.
        /// </summary>
        [HideInInspector]
        public Color CurrentTierColorEff;
        [HideInInspector]
        public Color CurrentTierColorDark;
        [HideInInspector]
        public Color CurrentTierColorFont;
        [HideInInspector]
        public Color CurrentTierColorGlow;
        /// <summary>
        /// Five entries indexed by frontTier + 1 in SetCardTierColor, so frontTier must lie between
        /// -1 and 3. The Eff, Dark, Font and Glow arrays below are indexed the same way and need
        /// the same length.
        /// </summary>
        public Color[] CardTierColors = new Color[]{
            new Color( 0.333f, 0.333f, 0.333f ),
            new Color( 0.000f, 0.000f, 1.000f ),
            new Color( 0.000f, 1.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 1.000f ) };
        public Color[] CardTierColorsEff = new Color[]{
            new Color( 0.333f, 0.333f, 0.333f ),
            new Color( 0.000f, 0.000f, 1.000f ),
            new Color( 0.000f, 1.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 1.000f ) };
        public Color[] CardTierColorsDark = new Color[]{
            new Color( 0.333f, 0.333f, 0.333f ),
            new Color( 0.000f, 0.000f, 1.000f ),
            new Color( 0.000f, 1.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 1.000f ) };
        public Color[] CardTierColorsFont = new Color[]{
            new Color( 0.333f, 0.333f, 0.333f ),
            new Color( 0.000f, 0.000f, 1.000f ),
            new Color( 0.000f, 1.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 1.000f ) };
        public Color[] CardTierColorsGlow = new Color[]{
            new Color( 0.333f, 0.333f, 0.333f ),
            new Color( 0.000f, 0.000f, 1.000f ),
            new Color( 0.000f, 1.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 0.000f ),
            new Color( 1.000f, 0.000f, 1.000f ) };

        //CardImage
        public UIAtlas CardAtlas;
        public Texture2D CardAtlasTexture;
        /// <summary>
        /// Filled by LoadCardSprites from the names c0, c1 and so on, or replaced wholesale by
        /// LoadCardSprites_FromLoadedData.
        /// </summary>
        [HideInInspector]
        public FastArray<UIAtlas.Sprite> CardAtlasSprites;
        /// <summary>
        /// Tier sprites come from the same CardAtlas under g-prefixed names, or from a preloaded
        /// list.
        /// </summary>
        [HideInInspector]
        public FastArray<UIAtlas.Sprite> TierAtlasSprites;
        /// <summary>
        /// Active only when SetCardTierColor receives frontTier 3.
        /// </summary>
        public UICache CardBottomGold;
        public UICache CardBottomPlatinum;


        //演出リング
        public UICache BottomBar;
        public UICache BottomBarEff;
        public UISpriteColor BottomBarEffColor;
        public UICache TrackGlowL;
        public UICache TrackGlowR;
        /// <summary>
        /// One entry per channel; RenderTrack maps useChannels[i] to TouchTracks[i], and Awake
        /// looks up each track's clip by TouchTrackOut's name.
        /// </summary>
        public UICache[] TouchTracks;
        /// <summary>
        /// SetFocus recolours the first 13 entries, so at least 13 are needed.
        /// </summary>
        public UISpriteColor[] TouchTrackColors;
        public AnimationClip TouchTrackOut;
        AnimationState[] TouchTrackOutAnimState;
        /// <summary>
        /// Parallel to SideEffs and SideEffsColor; SetCardTierColor walks all three using the
        /// length of Sides.
        /// </summary>
        public UICache[] Sides;
        public UICache[] SideEffs;
        public UISpriteColor[] SideEffsColor;
        /// <summary>
        /// Maps each side ball's bounce position to a screen point, column 0 for the left ball and
        /// 1 for the right.
        /// </summary>
        public Perspective2dSettings Side2dSetting;
        public UICache SideBallLeft;
        public UICache SideBallRight;
        public Transform SideBallLeftTrans;
        public Transform SideBallRightTrans;
        public UIAtlas SideBallAtlas;
        /// <summary>
        /// Looked up in SideBallAtlas in Awake in this order; SetCardTierColor picks an entry by
        /// frontTier + 1.
        /// </summary>
        public string[] SideBallSprNames = new string[]{
            "Main_side light_EM",
            "Main_side light_C",
            "Main_side light_B",
            "Main_side light_A",
            "Main_side light_S",
            "Main_side light_R"
        };
        public FastArray<UIAtlas.Sprite> SideBallSprites;
        /// <summary>
        /// Seconds for one full out-and-back cycle of each side ball.
        /// </summary>
        public const float SideBallAnimTime_L = 10.0f;
        public const float SideBallAnimTime_R = 15.0f;
        /// <summary>
        /// These hold offsets until Start adds Time.time to them. The right ball's -9 makes it
        /// start 9 seconds, or 0.6 of its 15-second cycle, into its path.
        /// </summary>
        float SideBallAnimStartTime_L;
        float SideBallAnimStartTime_R = -9f;

        //Guide
        public UICache[] Guides;
        /// <summary>
        /// RenderNoteGuide shows GuideGemSprite for special notes and GuideSprite for all other
        /// notes.
        /// </summary>
        UIAtlas.Sprite GuideSprite;
        UIAtlas.Sprite GuideGemSprite;
        /// <summary>
        /// A guide stays hidden below accelerated position 0.3, fades in linearly to full alpha at
        /// 0.8, holds full alpha up to 1.0 and is hidden beyond that.
        /// </summary>
        const float GUIDE_ALPHA_START = 0.3f;
        const float GUIDE_ALPHA_LAST = 0.8f;
        const float GUIDE_ALPHA_LENGTH = GUIDE_ALPHA_LAST - GUIDE_ALPHA_START;
        const float GUIDE_ALPHA_END = 1.0f;

        //スコア表示
        public UICache TopScoreBase;
        /// <summary>
        /// SetTopMission activates this whatever the mission value.
        /// </summary>
        public UICache TopScoreText;
        public UINumber TopScore;
        public UICache TopScoreRaveBonusBase;
        public UINumber TopScoreRaveBonus;
        /// <summary>
        /// Seconds the displayed score takes to count from its old value to a new one.
        /// </summary>
        public float TopScoreAnimDelayTime = 0.25f;
        /// <summary>
        /// Tween state written by RenderTopView and advanced by RenderTopScores; TopScoreAnim stays
        /// true until the tween reaches its target.
        /// </summary>
        [HideInInspector]
        public float TopScoreAnimStart;
        [HideInInspector]
        public int TopScoreOrigin;
        [HideInInspector]
        public int TopScoreTarget;
        [HideInInspector]
        public bool TopScoreAnim;
        public UICache TopMissionBase;
        public UINumber TopMission;
        /// <summary>
        /// Optional. When set, Awake caches the state of its default clip, which SetFocus rewinds
        /// to the middle and gives a new speed.
        /// </summary>
        public Animation TopRaveTextLoopAnim;
        [HideInInspector]
        public AnimationState TopRaveTextLoopAnimState;
        public const float LineHeightScale = 0.4f; //LongNoteの描画時の中心とアクションパターンの時間の関係を再現する効果を打ち消す
        /// <summary>
        /// A quarter-alpha dark tint for missed long notes and ribbons. White is a faint 20% tint
        /// for ordinary ribbons, while notes use Color.white.
        /// </summary>
        public static readonly Color DarkGray = new Color( 0.2f, 0.2f, 0.2f, 0.25f );
        public static readonly Color White = new Color( 1, 1, 1, 0.2f );

        //RAVE演出
        public UICache TopRaveBonusBase;
        public UINumber TopRaveBonus;
        public UICache TopRaveBonusEffect;
        public AnimationClip TopRaveBonusAppear;
        public AnimationClip TopRaveBonusDisappear;
        /// <summary>
        /// Cached in Awake from TopRaveBonusBase so that show and hide can swap between the appear
        /// and disappear clips.
        /// </summary>
        AnimationState TopRaveBonusAppearState;
        AnimationState TopRaveBonusDisappearState;
        /// <summary>
        /// Keeps the appear clip from replaying while the bonus is already up.
        /// </summary>
        [HideInInspector]
        public bool IsShowTopRaveBonus;

        //FEVER演出
        public FeverFx[] FeverFxs;
        /// <summary>
        /// Stays null until the first RenderFeverAndLifeGauge. RenderNote, RenderLongLine and
        /// BeginRender read it, so a fever level must be set before they run.
        /// </summary>
        [HideInInspector]
        public FeverFx FeverFxSelected;
        /// <summary>
        /// Index into FeverFxs of the selected entry; RenderGauges updates every fever gauge from 0
        /// up to and including it.
        /// </summary>
        [HideInInspector]
        public int FeverLevel;
        /// <summary>
        /// FeverFadeOutTime is used for both Hide and Up when the level changes; FeverFadeInTime is
        /// used only for the newly selected entry. Both are scaled by how far the alpha still has
        /// to move.
        /// </summary>
        public float FeverFadeOutTime = 1.5f;
        public float FeverFadeInTime = 1.5f;
        /// <summary>
        /// Dark backdrop whose alpha each fever entry sets to its BgAlpha, either directly or by
        /// lerping during a fade-in.
        /// </summary>
        public UICache FeverBg;
        public UICache FeverText;


        /// <summary>
        /// The look of one fever level: beam tint, backdrop alpha, gauge, colour backdrop,
        /// particles, text sprite, and the sprite index bases that notes and ribbons draw from at
        /// that level. IsFocused marks the level being shown. A fade runs while FadeTimeStart is
        /// non-zero, and LateUpdate advances it through Fade.
        /// </summary>
        [System.Serializable]
        public class FeverFx
        {
            public Color PressBeamColor;
            public float BgAlpha;
            public UIFrameAnimationGauge Gauge;
            public UIGaugeNormalizedAction GaugeAction;
            public UICache ColorBgs;
            public UISpriteColor ColorBgsColor;
            public Perspective2dParticle Particle;
            public string TextSpriteName;
            public float TextAnimSpeed;
            public GameObject TopRaveBonusText;
            /// <summary>
            /// Base index into NoteBatchSprite.SpriteNames for tap notes; LongStartIndex and
            /// LongNoteIndex serve long starts and the rest of a long note. Each base is the first
            /// of 12 frames.
            /// </summary>
            public int NoteIndex;
            public int LongStartIndex;
            public int LongNoteIndex;
            /// <summary>
            /// First of the three LineBatchPolySprite UV sets used for this level's ribbon strips.
            /// </summary>
            public int LongLineIndex;
            public UIAtlas.Sprite TextSprite { get; private set; }
            /// <summary>
            /// Fade state: the alpha at the start, the alpha distance to cover, the start time and
            /// duration, and the direction. During a fade-in the dark backdrop alpha is lerped
            /// between the last two fields.
            /// </summary>
            float FadeAlphaStart;
            float FadeAlphaLength;
            float FadeTimeStart;
            float FadeTimeLength;
            bool IsFadeOut;
            float FadeDarkBgAlphaStart;
            float FadeDarkBgAlphaEnd;

            public bool IsFocused { get; private set; }

            /// <summary>
            /// Resets focus and fade, makes the colour backdrop and particles fully transparent,
            /// looks up the fever text sprite and snaps the gauge to firstGaugeValue. Clear passes
            /// 1 for entry 0 and 0 for every other entry.
            /// </summary>
            public void Init( IngameRenderer renderer, float firstGaugeValue )
            {
                this.IsFocused = false;
                this.FadeTimeStart = this.FadeTimeLength = 0.0f;
                // Entries without a colour backdrop skip it here; SetFadeIn and SetFadeOut skip
                // their whole body for them.
                if ( this.ColorBgs.gameObject )
                {
                    this.ColorBgs.Rebuild( false );
                    this.ColorBgsColor.Alpha = this.ColorBgsColor.ForceAlpha = 0.0f;
                }
                if ( this.Particle )
                {
                    this.Particle.ForceAlpha = 0.0f;
                }

                UICache feverText = renderer.FeverText;
                // The text sprite is looked up only when FeverText has a sprite and a name is
                // given; otherwise TextSprite keeps its previous value.
                if ( feverText && feverText.sprite && !string.IsNullOrEmpty( this.TextSpriteName ) )
                {
                    this.TextSprite = feverText.sprite.atlas.GetSprite( this.TextSpriteName );
                }

                // force is true, so the gauge jumps to firstGaugeValue with no animation.
                SetGauge( this.Gauge, this.GaugeAction, firstGaugeValue, true );
            }

            /// <summary>
            /// Fade resets FadeTimeStart to 0 when it completes, which ends the fade.
            /// </summary>
            public bool IsFade
            {
                get
                {
                    return ( 0.0f != this.FadeTimeStart );
                }
            }

            /// <summary>
            /// Only the first call after losing focus starts a fade-in and shows the rave bonus
            /// text. Every call reapplies the fever text sprite, the beam colours, the gauge
            /// animation and the rave text loop speed.
            /// </summary>
            public void SetFocus( IngameRenderer renderer, float fadeTime )
            {
                if ( !this.IsFocused )
                {
                    this.IsFocused = true;
                    this.SetFadeIn( fadeTime, renderer );

                    if ( this.TopRaveBonusText )
                    {
                        this.TopRaveBonusText.SetActive( true );
                    }
                }

                // While a fade runs, Fade sets the backdrop alpha, so it is set directly only when
                // no fade is in progress.
                if ( !this.IsFade )
                {
                    renderer.FeverBg.sprite.alpha = this.BgAlpha;
                }

                // 色味のためにすべてのスプライトを変更するので、テキストやゲージ部分を別レイヤーに置くべきだった
                renderer.FeverText.sprite.sprite = this.TextSprite;
                renderer.FeverText.sprite.isChanged = true;

                // The loop runs from index 12 down to 0, recolouring 13 touch tracks with
                // PressBeamColor while keeping each track's own alpha.
                Color color = this.PressBeamColor;
                for ( int loop = 13; loop-- != 0; )
                {
                    UISpriteColor spriteColorForBar = renderer.TouchTrackColors[ loop ];
                    color.a = spriteColorForBar.Color.a;
                    renderer.TouchTrackColors[ loop ].ForceUpdate( color );
                }
                this.Gauge.Play( 0 );
                // Rewinds the rave text loop to its midpoint and runs it at this level's speed.
                renderer.TopRaveTextLoopAnimState.normalizedTime = 0.5f;
                renderer.TopRaveTextLoopAnimState.speed = this.TextAnimSpeed;
            }

            /// <summary>
            /// Used for levels below the current one: the entry loses focus with a fade-out, and
            /// its gauge is left full.
            /// </summary>
            public void Up( float fadeTime )
            {
                if ( this.IsFocused )
                {
                    this.IsFocused = false;
                    this.SetFadeOut( fadeTime );

                    if ( this.TopRaveBonusText )
                    {
                        this.TopRaveBonusText.SetActive( false );
                    }
                }

                // Runs even when the entry was not focused, so the gauge ends full and unanimated
                // in every case.
                SetGauge( this.Gauge, this.GaugeAction, 1.0f, true );
            }

            /// <summary>
            /// Used for levels above the current one: the entry loses focus with a fade-out, and
            /// its gauge is emptied and stopped.
            /// </summary>
            public void Hide( float fadeTime )
            {
                if ( this.IsFocused )
                {
                    this.IsFocused = false;
                    this.SetFadeOut( fadeTime );

                    if ( this.TopRaveBonusText )
                    {
                        this.TopRaveBonusText.SetActive( false );
                    }
                }

                SetGauge( this.Gauge, this.GaugeAction, 0.0f, true );
                this.Gauge.Stop();
            }

            void SetFadeIn( float fadeTime, IngameRenderer renderer )
            {
                if ( this.ColorBgs.gameObject )
                {
                    this.ColorBgs.gameObject.SetActive( true );
                    // Particles restart from empty only when rave particles are enabled.
                    if ( IngameView.EnableRaveParticle && this.Particle )
                    {
                        this.Particle.Clear();
                        this.Particle.StartRandom( Time.time, 100.0f, 100.0f );
                    }

                    if ( 0.0f < fadeTime )
                    {
                        float start = this.ColorBgsColor.ForceAlpha;
                        if ( 1.0f > start )
                        {
                            this.FadeAlphaStart = start;
                            this.FadeAlphaLength = ( 1.0f - start );
                            // Scaling by the remaining distance keeps the fade speed constant:
                            // fadeTime 1.5 from alpha 0.4 covers 0.6 in 0.9 seconds. A zero
                            // fadeTime, or an alpha already at 1, starts no fade and leaves the
                            // alpha where it is.
                            fadeTime *= this.FadeAlphaLength;
                            this.FadeTimeStart = Time.time;
                            this.FadeTimeLength = fadeTime;
                            this.FadeDarkBgAlphaStart = renderer.FeverBg.sprite.alpha;
                            this.FadeDarkBgAlphaEnd = this.BgAlpha;
                            this.IsFadeOut = false;
                        }
                    }
                }
            }

            void SetFadeOut( float fadeTime )
            {
                if ( this.ColorBgs.gameObject )
                {
                    if ( 0.0f < fadeTime )
                    {
                        float start = this.ColorBgsColor.ForceAlpha;
                        if ( 0.0f < start )
                        {
                            this.FadeAlphaStart = start;
                            this.FadeAlphaLength = ( start );
                            // Same scaling as a fade-in: 1.5 seconds from alpha 0.6 becomes 0.9
                            // seconds down to 0.
                            fadeTime *= this.FadeAlphaLength;
                            this.FadeTimeStart = Time.time;
                            this.FadeTimeLength = fadeTime;
                            this.IsFadeOut = true;
                        }
                        else
                        {
                            // With no alpha left to fade, the backdrop is turned off at once; a
                            // zero fadeTime does the same below.
                            this.ColorBgs.gameObject.SetActive( false );
                        }
                    }
                    else
                    {
                        this.ColorBgs.gameObject.SetActive( false );
                    }
                }
            }

            public void Fade( IngameRenderer renderer )
            {
                float diff = Time.time - FadeTimeStart;
                float rate = diff / this.FadeTimeLength;
                // At or past the end, rate is pinned to 1 and the fade fields are zeroed, so
                // IsFade turns false after this call.
                if ( 1.0f <= rate )
                {
                    rate = 1.0f;
                    this.FadeTimeStart = this.FadeTimeLength = 0.0f;
                }
                float length = rate * this.FadeAlphaLength;
                // Example: a fade-in from 0.4 over a length of 0.6 at rate 0.5 gives alpha 0.7; a
                // fade-out from 0.6 at the same rate gives 0.3.
                float result = ( this.IsFadeOut ) ? ( this.FadeAlphaStart - length ) : ( this.FadeAlphaStart + length );
                this.ColorBgsColor.ForceAlpha = result;
                if ( IngameView.EnableRaveParticle && this.Particle )
                {
                    this.Particle.ForceAlpha = result;
                }

                if ( this.IsFadeOut )
                {
                    // The backdrop is deactivated only on the final step of a fade-out.
                    if ( 1.0f == rate )
                    {
                        this.ColorBgs.gameObject.SetActive( false );
                    }
                }
                else
                {
                    // Fade-ins also move the dark backdrop from its alpha at fade start to this
                    // entry's BgAlpha.
                    renderer.FeverBg.sprite.alpha = Mathf.Lerp( this.FadeDarkBgAlphaStart, this.FadeDarkBgAlphaEnd, rate );
                }
            }
        }

        //LifeGauge表示
        public UIFrameAnimationGauge LifeGaugeEraseBack;
        /// <summary>
        /// Driven by gaugeValue only at fever level 0; at any higher level it is forced to full.
        /// </summary>
        public UIGaugeNormalizedAction LifeGaugeEraseBackAction;

        /// <summary>
        /// Set by BeginRender and cleared by LateUpdate, so the particle and fade pass runs at most
        /// once per rendered frame.
        /// </summary>
        bool IsBeginRender;

        //FPS表示
        [System.Serializable]
        [SerializeField]
        public sealed class FPSUtil
        {
            public UINumber High;
            public UINumber Low;

            public void Set( float fps )
            {
                uint high = ( uint )fps;
                // Example: fps 59.876 gives High 59 and Low 87; the fraction is truncated, not
                // rounded.
                uint low = ( uint )( ( fps - high ) * 100.0f );
                this.High.Value = high;
                this.Low.Value = low;
            }
        }
        public FPSUtil Fps;
        public FPSUtil FpsMax;
        public FPSUtil FpsMin;
        public FPSUtil FpsAve;
        public UICache FpsBase;

        /// <summary>
        /// With force set, or with no action, the value is applied at once and the action is synced
        /// to it. Otherwise the action is asked to animate towards the value.
        /// </summary>
        public static void SetGauge( UIFrameAnimationGauge gauge, UIGaugeNormalizedAction gaugeAction, float value, bool force )
        {
            if ( force || !gaugeAction )
            {
                gauge.Value = value;
                if ( gaugeAction )
                {
                    gaugeAction.Set( value );
                }
            }
            else
            {
                // When Play returns false, the gauge is synced to the action's current Value at
                // once; otherwise UpdateGauge copies the action's value each frame.
                if ( !gaugeAction.Play( value, Time.time ) )
                {
                    gauge.Value = gaugeAction.Value;
                }
            }
        }

        /// <summary>
        /// Advances the action and copies its value while its state is not NONE, then animates the
        /// gauge on every call.
        /// </summary>
        public static void UpdateGauge( UIFrameAnimationGauge gauge, UIGaugeNormalizedAction gaugeAction )
        {
            if ( null != gaugeAction && UIGaugeNormalizedAction.ACTION_STATE.NONE != gaugeAction.State )
            {
                gaugeAction.Update_( Time.time );
                gauge.Value = gaugeAction.Value;
            }
            gauge.Animate();
        }

        void Awake()
        {
            // A disabled renderer skips all setup, including the component initialisation and the
            // GC.Collect below.
            if ( !this.enabled )
            {
                return;
            }
            this.Collect();

            // Guides start transparent, because RenderNoteGuide only ever raises a shown guide's
            // alpha by comparing against its current value.
            for ( int loop = 0, max = this.Guides.Length; loop < max; ++loop )
            {
                this.Guides[ loop ].sprite.alpha = 0.0f;
            }

            // Init Animation
            this.GuideSprite = this.ObjectAtlas.GetSprite( "note_guide 01" );
            this.GuideGemSprite = this.ObjectAtlas.GetSprite( "gem_guide 01" );
            
            this.CardStarSprites = new UIAtlas.Sprite[ 5 ];
            this.CardStarSprites[ 0 ] = this.CardAtlas.GetSprite( "Small_C" );
            this.CardStarSprites[ 1 ] = this.CardAtlas.GetSprite( "Small_B" );
            this.CardStarSprites[ 2 ] = this.CardAtlas.GetSprite( "Small_A" );
            this.CardStarSprites[ 3 ] = this.CardAtlas.GetSprite( "Small_S" );
            this.CardStarSprites[ 4 ] = this.CardAtlas.GetSprite( "star_royal" );

            // GEM
            this.GemUISprites = new UIAtlas.Sprite[ 4 ];
            // Order matters: gemType in ShowGemUI is the index into these four entries.
            this.GemUISprites[ 0 ] = this.HudAtlas.GetSprite("nsi1");
            this.GemUISprites[ 1 ] = this.HudAtlas.GetSprite("nsi2");
            this.GemUISprites[ 2 ] = this.HudAtlas.GetSprite("nsi3");
            this.GemUISprites[ 3 ] = this.HudAtlas.GetSprite("nsi4");

            this.TouchTrackOutAnimState = new AnimationState[ this.TouchTracks.Length ];
            for ( int loop = 0, max = this.TouchTracks.Length; loop < max; ++loop )
            {
                // Every touch track must have a clip named TouchTrackOut. Its fade plays at speed 10.
                this.TouchTrackOutAnimState[ loop ] = this.TouchTracks[ loop ].animation[ this.TouchTrackOut.name ];
                this.TouchTrackOutAnimState[ loop ].speed = 10.0f;
            }

            // Entries keep the order of SideBallSprNames, so the tier index in SetCardTierColor
            // lines up with the names.
            this.SideBallSprites = new FastArray<UIAtlas.Sprite>( this.SideBallSprNames.Length );
            for ( int loop = 0; loop < this.SideBallSprNames.Length; ++loop )
            {
                this.SideBallSprites.Add( this.SideBallAtlas.GetSprite( this.SideBallSprNames[ loop ] ) );
            }

            if ( null != this.TopRaveTextLoopAnim )
            {
                this.TopRaveTextLoopAnimState = this.TopRaveTextLoopAnim[ this.TopRaveTextLoopAnim.clip.name ];
            }

            this.HudBase.gameObject.SetActive( IngameView.EnableHud );

            // TopRaveBonusBase must carry both the appear and the disappear clips; their states
            // are cached for ChangeAnimByClipAndState.
            this.TopRaveBonusAppearState = this.TopRaveBonusBase.animation[ this.TopRaveBonusAppear.name ];
            this.TopRaveBonusDisappearState = this.TopRaveBonusBase.animation[ this.TopRaveBonusDisappear.name ];

            // Judgeの演出クリップから, ステートを設定
            this.JudgeCardFxAnimState = new AnimationState[ this.JudgeCardFxAnim.Length ];
            for ( int loop = 0; loop < this.JudgeCardFxAnim.Length; loop++ )
            {
                AnimationClip clip = this.JudgeCardFxAnim[ loop ];
                this.JudgeCardFxAnimState[ loop ] = this.JudgeCardFxBase.animation[ clip.name ];
            }

            {
                // GetComponentsInChildren with true also reaches inactive children, so effects
                // that start hidden are initialised here before their first use. Objects that are
                // already initialised are left alone.
                UINumber[] numbers = base.GetComponentsInChildren<UINumber>( true );
                for ( int loop = 0, max = numbers.Length; loop < max; ++loop )
                {
                    if ( numbers[ loop ] )
                    {
                        if ( !numbers[ loop ].IsInit )
                        {
                            numbers[ loop ].Init();
                        }
                    }
                }

                UIPanel[] panels = base.GetComponentsInChildren<UIPanel>( true );
                for ( int loop = 0, max = panels.Length; loop < max; ++loop )
                {
                    if ( panels[ loop ] )
                    {
                        panels[ loop ].Refresh();
                    }
                }

                UISpriteColor[] spriteColors = base.GetComponentsInChildren<UISpriteColor>( true );
                for ( int loop = 0, max = spriteColors.Length; loop < max; ++loop )
                {
                    if ( spriteColors[ loop ] )
                    {
                        if ( !spriteColors[ loop ].IsInited )
                        {
                            spriteColors[ loop ].Init();
                        }
                    }
                }

                UISpriteColorGroup[] spriteColorGroups = base.GetComponentsInChildren<UISpriteColorGroup>( true );
                for ( int loop = 0, max = spriteColorGroups.Length; loop < max; ++loop )
                {
                    if ( spriteColorGroups[ loop ] )
                    {
                        if ( !spriteColorGroups[ loop ].IsInited )
                        {
                            spriteColorGroups[ loop ].Init();
                        }
                    }
                }

                UISpriteFrame[] spriteFrames = base.GetComponentsInChildren<UISpriteFrame>( true );
                for ( int loop = 0, max = spriteFrames.Length; loop < max; ++loop )
                {
                    if ( spriteFrames[ loop ] )
                    {
                        if ( !spriteFrames[ loop ].IsInited )
                        {
                            spriteFrames[ loop ].Init();
                        }
                    }
                }
            }

            // 一時的にenableへ移させてもらったので, GCしておく 
            System.GC.Collect();

        }

        /// <summary>
        /// Rebuilds every UICache this renderer drives, plus the three card objects. The bottom bar
        /// and its effect, the sides and side effects, both side balls, the top rave bonus effect,
        /// the fever backdrop and the fever text are passed true; the rest get false. Judge combos
        /// and the top mission and rave bonus caches are skipped when their gameObject is null.
        /// </summary>
        void Collect()
        {
            this.RebuildArr( this.NoteCoolbombs, false );
            this.TargetBarAnimObj.Rebuild( this.TargetBarAnimObj.gameObject, false );
            for ( int loop = 0; loop < this.Judges.Length; loop++ )
            {
                JudgeFx jf = this.Judges[ loop ];
                jf.Text.Rebuild( jf.Text.gameObject, false );
                if ( null != jf.Combo.gameObject )
                {
                    jf.Combo.Rebuild( jf.Combo.gameObject, false );
                }
            }
            for ( int loop = 0; loop < this.JudgeCardFxs.Length; loop++ )
            {
                this.JudgeCardFxs[ loop ].Rebuild( this.JudgeCardFxs[ loop ].gameObject, false );
            }
            this.JudgeCardFxBase.Rebuild( this.JudgeCardFxBase.gameObject, false );
            this.RebuildArr( this.TouchTracks, false );
            this.BottomBar.Rebuild( this.BottomBar.gameObject, true );
            this.BottomBarEff.Rebuild( this.BottomBarEff.gameObject, true );
            this.RebuildArr( this.Sides, true );
            this.RebuildArr( this.SideEffs, true );
            this.SideBallLeft.Rebuild( this.SideBallLeft.gameObject, true );
            this.SideBallRight.Rebuild( this.SideBallRight.gameObject, true );

            // カード底色
            this.CardBottomGold.Rebuild( this.CardBottomGold.gameObject, false );
            this.CardBottomPlatinum.Rebuild( this.CardBottomPlatinum.gameObject, false );
            this.RebuildArr( this.Guides, false );

            this.GaugeSiren.Rebuild( false );

            this.CardBonus.Obj.Rebuild( false );

            if ( null != this.TopMissionBase.gameObject )
            {
                this.TopMissionBase.Rebuild( this.TopMissionBase.gameObject, false );
            }
            if ( null != this.TopRaveBonusBase.gameObject )
            {
                this.TopRaveBonusBase.Rebuild( this.TopRaveBonusBase.gameObject, false );
            }
            if ( null != this.TopRaveBonusEffect.gameObject )
            {
                this.TopRaveBonusEffect.Rebuild( this.TopRaveBonusEffect.gameObject, true );
            }

            this.FeverBg.Rebuild( true );
            this.FeverText.Rebuild( true );

            // The double negation turns the Unity object into a bool, so the flag is true only
            // when CardBase has a game object.
            this.CardBase.Rebuild( !!this.CardBase.gameObject );
            this.CardFront.Rebuild();
            this.CardRear.Rebuild();
            this.CardTemp.Rebuild();
        }

        /// <summary>
        /// Returns every effect to its starting state for a new play: fever entries re-initialised,
        /// effects hidden, guides cleared, score numbers zeroed and fever set back to its first
        /// level.
        /// </summary>
        public void Clear()
        {
            for ( int loop = 0, max = this.FeverFxs.Length; loop < max; ++loop )
            {
                // Entry 0 starts with a full gauge and every other entry starts empty.
                this.FeverFxs[ loop ].Init( this, ( 0 == loop ) ? 1.0f : 0.0f );
            }
            // Coolbombs and touch tracks are hidden through their animation, and guides by
            // deactivation.
            this.HideArr( this.NoteCoolbombs, true );
            this.TargetBarAnimObj.AnimationPlayAndShow( false );
            for ( int loop = 0; loop < this.Judges.Length; loop++ )
            {
                JudgeFx jf = this.Judges[ loop ];
                jf.Text.AnimationPlayAndShow( false );
                if ( null != jf.Combo.gameObject )
                {
                    jf.Combo.AnimationPlayAndShow( false );
                }
            }
            for ( int loop = 0; loop < this.JudgeCardFxs.Length; loop++ )
            {
                this.JudgeCardFxs[ loop ].gameObject.SetActive( false );
            }
            this.JudgeCardFxBase.AnimationPlayAndShow( false );

            for ( int loop = 0; loop < this.GemUI.Length; ++loop )
            {
                this.GemUI[ loop ].Base.gameObject.SetActive( false );
            }

            this.HideArr( this.TouchTracks, true );
            this.HideArr( this.Guides, false );
            for ( int loop = 0, max = this.Guides.Length; loop < max; ++loop )
            {
                this.Guides[ loop ].sprite.alpha = 0.0f;
            }
            if ( null != this.TopScore )
            {
                this.TopScore.Value = 0;
            }
            if ( null != this.TopRaveBonus )
            {
                this.TopRaveBonus.Value = 0;
            }

            // Resets fever to level 1 with an empty gauge and hides the rave bonus at once.
            this.RenderFeverAndLifeGaugeFirst();

            if ( null != this.TopScoreRaveBonusBase.gameObject )
            {
                this.TopScoreRaveBonusBase.AnimationPlayAndShow( false );
            }

            this.MainPanel.Refresh();

            // A card change still running from a previous play is stopped.
            if ( !this.IsPlayCardChangeEnd() )
            {
                this.StopCardChange();
            }
        }

        public void SetupSpecialNoteAnimations(
            int slot,
            string f0,
            string f1,
            string f2,
            string f3,
            string f4,
            string f5,
            string f6,
            string f7,
            string f8,
            string f9,
            string f10,
            string f11
            )
        {
            // Writes the 12 frame names into SpriteNames starting at the slot's StartIndex; with
            // StartIndex 48, entries 48 to 59 are replaced. Both the slot and StartIndex + 11 must
            // be in range.
            SpecialNoteResourceData data = this.SpecialNoteResources[ slot ];
            string[] names = this.NoteBatchSprite.SpriteNames;
            names[ data.StartIndex + 0 ] = f0;
            names[ data.StartIndex + 1 ] = f1;
            names[ data.StartIndex + 2 ] = f2;
            names[ data.StartIndex + 3 ] = f3;
            names[ data.StartIndex + 4 ] = f4;
            names[ data.StartIndex + 5 ] = f5;
            names[ data.StartIndex + 6 ] = f6;
            names[ data.StartIndex + 7 ] = f7;
            names[ data.StartIndex + 8 ] = f8;
            names[ data.StartIndex + 9 ] = f9;
            names[ data.StartIndex + 10 ] = f10;
            names[ data.StartIndex + 11 ] = f11;
        }


        /// <summary>
        /// Call after one or more SetupSpecialNoteAnimations calls to hand the edited name table to
        /// NoteBatchSprite.
        /// </summary>
        public void ApplySpecialNoteAnimations()
        {
            this.NoteBatchSprite.ChangeSpriteNames();
        }

        /// <summary>
        /// Set once Start has refreshed MainPanel and fixed the side-ball start times.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Unity runs this after Awake; it turns the side-ball offsets into absolute start times.
        /// </summary>
        void Start()
        {
            this.MainPanel.Refresh();
            this.IsStarted = true;

            this.SideBallAnimStartTime_L = Time.time + this.SideBallAnimStartTime_L;
            this.SideBallAnimStartTime_R = Time.time + this.SideBallAnimStartTime_R;
        }

        /// <summary>
        /// Fills in a note's normalized, accelerated and screen positions, its drawn size and
        /// rectangle, and a separate touch rectangle built from the calibrated tick. Call it before
        /// RenderNote, RenderNoteGuide and RenderLongLine in the same frame.
        /// </summary>
        public void UpdateNotePosition( com.quaretra.project.app.view.scene.IngameView.Note note, float viewTopTickReal, int viewDuration )
        {
            // Note
            note.Pos01 = ( viewTopTickReal - note.Tick ) / viewDuration;
            // Pos01 is 0 when the note's tick equals viewTopTickReal and 1 when it is viewDuration
            // ticks behind it: top 1200, tick 700 and duration 1000 give 0.5. The Cali variants do
            // the same with TickCali and feed only the touch rectangle.
            note.PosCali01 = ( viewTopTickReal - note.TickCali ) / viewDuration;
            // Positions are remapped through ToAcceleration before the lane is sampled, and sizes
            // scale with the remapped value, not with Pos01.
            note.PosAccel01 = this.Perspective2dSetting.ToAcceleration( note.Pos01 );
            note.PosCaliAccel01 = this.Perspective2dSetting.ToAcceleration( note.PosCali01 );
            note.Pos2d = this.Perspective2dSetting.SampleTopToBottomCen( note.ChannelId, note.PosAccel01 );
            note.PosCali2d = this.Perspective2dSetting.SampleTopToBottomCen( note.ChannelId, note.PosCaliAccel01 );
            note.Size2d = ( Vector2 )( this.NoteScaleMaximum * note.PosAccel01 );
            // Long-note middles and ends are drawn with LongNoteScaleMaximum; taps and long starts
            // use Size2d. Rect2d always uses Size2d.
            note.RenderSize2d = ( !note.IsLongNote || note.IsLongStart )
                ? note.Size2d
                : ( ( this.LongNoteScaleMaximum * note.PosAccel01 ).xy() );
            float halfX = note.Size2d.x * 0.5f;
            float halfY = note.Size2d.y * 0.5f;
            note.Rect2d = new Rect( note.Pos2d.x - halfX, note.Pos2d.y - halfY, note.Size2d.x, note.Size2d.y );

            Vector2 sizeCali = ( Vector2 )( this.NoteScaleMaximum * note.PosCaliAccel01 ); // Calibrationにはロング用のサイズと位置の補正をしない
            // The touch box is enlarged around the calibrated position: 1.1 times wider in every
            // case, 2.5 times taller for long middles and ends, and 2 times taller for all other
            // notes. Example: a size of (50, 20) on a tap gives (55, 40).
            if ( note.IsLongEnd )
            {
                sizeCali.x *= 1.1f;
                sizeCali.y *= 2.5f;
                halfX = sizeCali.x * 0.5f;
                halfY = sizeCali.y * 0.5f;
            }
            else if ( note.IsLongMiddle )
            {
                sizeCali.x *= 1.1f;
                sizeCali.y *= 2.5f;
                halfX = sizeCali.x * 0.5f;
                halfY = sizeCali.y * 0.5f;
            }
            else
            {
                sizeCali.x *= 1.1f;
                sizeCali.y *= 2.0f;
                halfX = sizeCali.x * 0.5f;
                halfY = sizeCali.y * 0.5f;
            }
            note.TouchSize2d = sizeCali;
            note.TouchRect2d = new Rect( note.PosCali2d.x - halfX, note.PosCali2d.y - halfY, note.TouchSize2d.x, note.TouchSize2d.y );
        }

        /// <summary>
        /// Queues one note sprite in the batch with a sort order, an animation frame and a tint.
        /// Notes before NoteCutOut are skipped.
        /// </summary>
        public void RenderNote( com.quaretra.project.app.view.scene.IngameView.Note note, double beat01 )
        {
            if ( this.NoteCutOut > note.Pos01 )
            {
                return;
            }

            // Example: note Id 3 gives 19,999,700. Higher ids get smaller orders, in a band above
            // the 10,000,000 base that RenderLongLine uses.
            int sortOrder = 20000000 - ( note.Id * 100 );
            
            // Normal notes take their base index from the selected fever level; special notes take
            // it from the SpecialNoteResources entry picked by SpecialType.
            int originalIndex;
            if ( !note.IsSpecial )
            {
                if ( note.IsLongNote )
                {
                    originalIndex = ( note.IsLongStart ) ? this.FeverFxSelected.LongStartIndex : this.FeverFxSelected.LongNoteIndex;
                }
                else
                {
                    originalIndex = this.FeverFxSelected.NoteIndex;
                }
            }
            else
            {
                originalIndex = this.SpecialNoteResources[ note.SpecialType ].StartIndex;
            }

            // beat01 in [0, 1] picks one of 12 frames: 0.5 gives +5, and 1.0 gives +11 because
            // 11.99 truncates to 11, so the frame stays within the 12.
            int index = originalIndex + ( int )( 11.99f * beat01 );
            UIBatchSprite.DefaultSpriteCache cache = ( UIBatchSprite.DefaultSpriteCache )this.NoteBatchSprite.RenderSprite( sortOrder );
            cache.UpdatePosition( note.Pos2d, note.RenderSize2d, this.NoteBatchSprite.SpriteDefaultPivot );
            // UVs are rewritten only when the frame differs from the one the cache already holds.
            if ( cache.sprIdx != index )
            {
                cache.UpdateUV( this.NoteBatchSprite, index );
            }
            if ( note.IsLongNote )
            {
                // A missed long note is dimmed, unless this part of it was judged with something
                // other than Miss.
                if ( note.LongInfo.IsMiss &&
                    ( IngameView.JUDGEMENT.None == note.Judge || IngameView.JUDGEMENT.Miss == note.Judge ) )
                {
                    cache.color = DarkGray;
                }
                else
                {
                    cache.color = Color.white;
                }
            }
            else
            {
                cache.color = Color.white;
            }
        }

        /// <summary>
        /// Builds the ribbon from a long note to the next one as three nested quads, each with its
        /// own UV set, and tints it by miss state.
        /// </summary>
        public void RenderLongLine( IngameView.Note note, IngameView.Note next, double beat01, bool isMissState )
        {
            if ( this.LineCutOut > note.Pos01 )
            {
                return;
            }

            int sortOrder = 10000000 - ( note.Id * 100 );
            bool isViewNext = next.IsView; // Noteによるカリングを受けていないか
            Vector3 posNoteTemp2d = ( Vector3 )note.Pos2d;
            // A culled next note is replaced by the top of the perspective, so the ribbon runs to
            // the top of the view.
            Vector3 posNextTemp2d = isViewNext ? ( Vector3 )next.Pos2d : ( Vector3 )this.Perspective2dSetting.TopPos;

            Vector3 dvec = posNextTemp2d - posNoteTemp2d;
            Vector3 dvecNormal = dvec.normalized;

            // Half of each scaled height gives the ribbon's half-width at that end; a culled end
            // uses a fixed height of 1.
            float noteHeight = note.Size2d.y * IngameRenderer.LineHeightScale;
            float nextHeight = isViewNext ? ( next.Size2d.y * IngameRenderer.LineHeightScale ) : 1.0f;
            Vector2 noteOffset = ( Vector2 )( dvecNormal * noteHeight * 0.5f );
            Vector2 nextOffset = ( Vector2 )( dvecNormal * nextHeight * 0.5f );
            UIBatchPolySprite.PolyCache poly = ( UIBatchPolySprite.PolyCache )this.LineBatchPolySprite.RenderSprite( sortOrder );

            float width = 1.3f;

            float diff;

            // The offsets swap the direction's components to get a perpendicular, and width
            // stretches only its x part. Vertices 0-3, 4-7 and 8-11 form three quads, each 1 unit
            // wider on both sides than the one before. Example: a vertical ribbon with noteHeight
            // 10 has noteOffset (0, 5), so its note-end x values are ±6.5, ±7.5 and ±8.5 around
            // the note, and y stays at the note's y.
            diff = nextOffset.y * width;
            poly.pos[ 0 ].x = posNextTemp2d.x + diff;
            poly.pos[ 4 ].x = posNextTemp2d.x + ( diff + 1 );
            poly.pos[ 8 ].x = posNextTemp2d.x + ( diff + 2 );
            poly.pos[ 8 ].y = poly.pos[ 4 ].y = poly.pos[ 0 ].y = posNextTemp2d.y - nextOffset.x;

            poly.pos[ 1 ].x = posNextTemp2d.x - diff;
            poly.pos[ 5 ].x = posNextTemp2d.x - ( diff + 1 );
            poly.pos[ 9 ].x = posNextTemp2d.x - ( diff + 2 );
            poly.pos[ 9 ].y = poly.pos[ 5 ].y = poly.pos[ 1 ].y = posNextTemp2d.y + nextOffset.x;

            diff = noteOffset.y * width;
            poly.pos[ 2 ].x = posNoteTemp2d.x - diff;
            poly.pos[ 6 ].x = posNoteTemp2d.x - ( diff + 1 );
            poly.pos[ 10 ].x = posNoteTemp2d.x - ( diff + 2 );
            poly.pos[ 10 ].y = poly.pos[ 6 ].y = poly.pos[ 2 ].y = posNoteTemp2d.y + noteOffset.x;

            poly.pos[ 3 ].x = posNoteTemp2d.x + diff;
            poly.pos[ 7 ].x = posNoteTemp2d.x + ( diff + 1 );
            poly.pos[ 11 ].x = posNoteTemp2d.x + ( diff + 2 );
            poly.pos[ 11 ].y = poly.pos[ 7 ].y = poly.pos[ 3 ].y = posNoteTemp2d.y - noteOffset.x;

            // The quads read UV sets index, index + 1 and index + 2 in turn.
            int index = this.FeverFxSelected.LongLineIndex;


            Rect uv;

            uv = this.LineBatchPolySprite.UVSets[ index + 0 ].UV;
            // Each quad maps its first vertex to (xMax, yMin), the second to (xMax, yMax), the
            // third to (xMin, yMax) and the fourth to (xMin, yMin), so the next-note end takes the
            // xMax side of the texture.
            poly.uv[ 0 ].x = uv.xMax;
            poly.uv[ 0 ].y = uv.yMin;
            poly.uv[ 1 ].x = uv.xMax;
            poly.uv[ 1 ].y = uv.yMax;
            poly.uv[ 2 ].x = uv.xMin;
            poly.uv[ 2 ].y = uv.yMax;
            poly.uv[ 3 ].x = uv.xMin;
            poly.uv[ 3 ].y = uv.yMin;

            uv = this.LineBatchPolySprite.UVSets[ index + 1 ].UV;
            poly.uv[ 4 ].x = uv.xMax;
            poly.uv[ 4 ].y = uv.yMin;
            poly.uv[ 5 ].x = uv.xMax;
            poly.uv[ 5 ].y = uv.yMax;
            poly.uv[ 6 ].x = uv.xMin;
            poly.uv[ 6 ].y = uv.yMax;
            poly.uv[ 7 ].x = uv.xMin;
            poly.uv[ 7 ].y = uv.yMin;

            uv = this.LineBatchPolySprite.UVSets[ index + 2 ].UV;
            poly.uv[ 8 ].x = uv.xMax;
            poly.uv[ 8 ].y = uv.yMin;
            poly.uv[ 9 ].x = uv.xMax;
            poly.uv[ 9 ].y = uv.yMax;
            poly.uv[ 10 ].x = uv.xMin;
            poly.uv[ 10 ].y = uv.yMax;
            poly.uv[ 11 ].x = uv.xMin;
            poly.uv[ 11 ].y = uv.yMin;

            // Draws all three quads, starting from the first.
            poly.start = 0;
            poly.count = 3;
            poly.color = ( isMissState ) ? DarkGray : White;
        }

        /// <summary>
        /// Fades a channel's guide in as its note approaches, using the accelerated position.
        /// </summary>
        public void RenderNoteGuide( com.quaretra.project.app.view.scene.IngameView.Note note )
        {
            if ( GUIDE_ALPHA_START > note.PosAccel01 ) // 演出開始まで時間がかかる
            {
                return;
            }

            float alpha = 0.0f;
            if ( GUIDE_ALPHA_END >= note.PosAccel01 ) // 演出時間中
            {
                // Example: PosAccel01 0.55 gives t = (0.55 - 0.3) / 0.5 = 0.5, so alpha is 0.5;
                // any value from 0.8 to 1.0 gives 1.
                float t = ( Mathf.Min( note.PosAccel01, GUIDE_ALPHA_LAST ) - GUIDE_ALPHA_START ) / ( GUIDE_ALPHA_LENGTH );
                alpha = Mathf.Lerp( 0.0f, 1.0f, t );
            }

            // Guides must have one entry for each channel id.
            UICache guide = this.Guides[ note.ChannelId ];

            if ( 0.0f < alpha )
            {
                guide.gameObject.SetActive( true );
                // A shown guide keeps the highest alpha any note has given it, and that note's
                // sprite kind, until it is hidden.
                if ( guide.sprite.alpha < alpha )
                {
                    guide.sprite.alpha = alpha;
                    UIAtlas.Sprite source = guide.sprite.sprite;
                    UIAtlas.Sprite target = ( note.IsSpecial ) ? this.GuideGemSprite : this.GuideSprite;
                    if ( source != target )
                    {
                        guide.sprite.sprite = target;
                    }
                }
            }
            else
            {
                // A note past 1.0 hides the guide and resets its alpha.
                guide.gameObject.SetActive( false );
                guide.sprite.alpha = 0.0f;
            }
        }

        public void HideNoteGuide( com.quaretra.project.app.view.scene.IngameView.Note note )
        {
            UICache guide = this.Guides[ note.ChannelId ];

            guide.sprite.alpha = 0.0f;
            guide.gameObject.SetActive( false );
        }

        public void RenderCoolbomb( com.quaretra.project.app.view.scene.IngameView.Note note, bool isFirst )
        {
            // Only judgements ordered above Miss in IngameView.JUDGEMENT trigger a burst; long
            // notes burst only on their first hit, taps on every hit.
            if ( IngameView.JUDGEMENT.Miss < note.Judge )
            {
                UICache cool = this.NoteCoolbombs[ note.ChannelId ];
                if ( note.IsLongNote )
                {
                    if ( isFirst )
                    {
                        cool.AnimationPlayAndShow( true );
                    }
                }
                else
                {
                    cool.AnimationPlayAndShow( true );
                }
            }
        }

        /// <summary>
        /// The target bar animation is started or stopped only when its playing state differs from
        /// on, so repeated calls do not restart it. A channel id of -1 is skipped.
        /// </summary>
        public void RenderLongCoolbomb( bool on, int leftChannelId, int rightChannelId )
        {
            if ( this.TargetBarAnimObj.animation.isPlaying != on )
            {
                this.TargetBarAnimObj.AnimationPlayAndShow( on );
            }

            this.RenderLongCoolbombTouch( leftChannelId );
            this.RenderLongCoolbombTouch( rightChannelId );
        }

        void RenderLongCoolbombTouch( int channelId )
        {
            if ( -1 == channelId )
            {
                return;
            }

            UICache cool = this.NoteCoolbombs[ channelId ];
            // A held lane restarts its burst only after 30% of the clip has played, or once it has stopped.
            if ( !cool.animation.isPlaying || 0.3f < cool.defaultAnimState.normalizedTime )
            {
                cool.AnimationPlayAndShow( true );
            }
        }

        /// <summary>
        /// Shows the text and combo for the note's judgement, and on a first non-Miss hit may play
        /// the card-tier effect; a None judgement does nothing.
        /// </summary>
        public void RenderJudgement( com.quaretra.project.app.view.scene.IngameView.Note note, uint combo, bool isFirst )
        {
            if ( IngameView.JUDGEMENT.None == note.Judge )
            {
                return;
            }

            // All judgement texts and combos are hidden first, so at most one is shown.
            for ( int loop = 0; loop < this.Judges.Length; loop++ )
            {
                JudgeFx jf = this.Judges[ loop ];
                jf.Text.AnimationPlayAndShow( false );
                if ( null != jf.Combo.gameObject )
                {
                    jf.Combo.AnimationPlayAndShow( false );
                }
            }
            // The judgement's enum value is used directly as the Judges index.
            JudgeFx judgeFx = this.Judges[ ( int )note.Judge ];
            judgeFx.Text.AnimationPlayAndShow( true );
            if ( null != judgeFx.Combo.gameObject )
            {
                judgeFx.Combo.AnimationPlayAndShow( true );
                judgeFx.ComboNum.Value = combo;
                // SuperPerfect also updates the separate fever combo number.
                if ( IngameView.JUDGEMENT.SuperPerfect == note.Judge )
                {
                    this.ComboSuperNum.Value = combo;
                }

            }

            // A Miss cancels the card effect; a first hit with any better judgement may start it.
            if ( IngameView.JUDGEMENT.Miss == note.Judge )
            {
                this.JudgeCardFxBase.AnimationPlayAndShow( false );
            }
            else if ( isFirst )
            {
                if ( 1.0f == this.CardFront.Parent.transform.localScale.x ) // Evoも表示も完了して, 通常状態のときだけ演出を行う
                {
                    // Tier -1 maps to effect 0. Only the chosen effect stays active, and its clip
                    // is swapped in before it plays.
                    int currentCardTier = IngameView.CurrentCardTier + 1;
                    UICache judgeCardFx = this.JudgeCardFxs[ currentCardTier ];
                    judgeCardFx.gameObject.SetActive( true );
                    for ( int loop = 0; loop < this.JudgeCardFxs.Length; loop++ )
                    {
                        if ( this.JudgeCardFxs[ loop ].gameObject != judgeCardFx.gameObject )
                        {
                            this.JudgeCardFxs[ loop ].gameObject.SetActive( false );
                        }
                    }
                    this.JudgeCardFxBase.ChangeAnimByClipAndState(
                        this.JudgeCardFxAnim[ currentCardTier ],
                        this.JudgeCardFxAnimState[ currentCardTier ] );
                    this.JudgeCardFxBase.AnimationPlayAndShow( true );
                }
            }
        }


        /// <summary>
        /// Reads CurrentTierColorFont, so SetCardTierColor must have run first for the tint to
        /// match the card.
        /// </summary>
        public void RenderCardBonus( com.quaretra.project.app.view.scene.IngameView.Note note, uint cardBonus )
        {
            this.CardBonus.Num.Value = cardBonus;
            this.CardBonus.Color.ForceUpdate( this.CurrentTierColorFont );
            this.CardBonus.Obj.AnimationPlayAndShow( true );
        }

        public void RenderTopView( int score )
        {
            if ( this.TopScore )
            {
                // The count-up starts from the number currently shown, so a new score arriving
                // mid-tween continues from the midway value.
                this.TopScoreAnimStart = Time.time;
                this.TopScoreOrigin = ( int )this.TopScore.Value;
                this.TopScoreTarget = score;
                this.TopScoreAnim = true;
            }
        }

        public enum GEM_EFFECT_TYPE
        {
            None = 0,
            Wave = 1,
            Rainbow = 2,
        }

        public void ShowGemUI( int gemType, int index, GEM_EFFECT_TYPE effType )
        {
            var ui = this.GemUI[ index ];
            ui.Sprite.sprite.sprite = this.GemUISprites[ gemType ];
            // Both effect layers are turned off first; with None the method stops there, leaving
            // Base as it was and changing only the icon.
            ui.WaveAnimBase.gameObject.SetActive( false );
            ui.RainbowAnimBase.gameObject.SetActive( false );
            switch ( effType )
            {
                case GEM_EFFECT_TYPE.Wave:
                    ui.WaveColor1.color = this.GemColors[ gemType ];
                    ui.WaveColor2.color = this.GemColors[ gemType ];

                    ui.Base.gameObject.SetActive( true );
                    ui.SpriteAnimBase.AnimationPlayAndShow( true );
                    ui.WaveAnimBase.AnimationPlayAndShow( true );
                    break;
                case GEM_EFFECT_TYPE.Rainbow:
                    ui.Base.gameObject.SetActive( true );
                    ui.SpriteAnimBase.AnimationPlayAndShow( true );
                    ui.RainbowAnimBase.AnimationPlayAndShow( true );
                    break;
            }
        }

        public void PlayRaveComplete( int raveBonus )
        {
            // Negative bonuses are shown as 0.
            uint bonus = ( uint )( ( 0 < raveBonus ) ? raveBonus : 0 );

            if ( this.TopScoreBase.gameObject )
            {
                this.TopScoreBase.animation.ForcePlay( true );
            }
            if ( this.TopScoreRaveBonusBase.gameObject )
            {
                this.TopScoreRaveBonusBase.AnimationPlayAndShow( true );
                if ( this.TopScoreRaveBonus )
                {
                    this.TopScoreRaveBonus.Value = bonus;
                }
            }
        }

        /// <summary>
        /// Syncs the side effects and side balls to beat01, then moves and scales the two balls
        /// along their paths from the current time.
        /// </summary>
        public void RenderSide( float beat01 )
        {
            for ( int loop = 0, max = this.SideEffs.Length; loop < max; ++loop )
            {
                this.SideEffs[ loop ].defaultAnimState.normalizedTime = beat01;
            }
            this.SideBallLeft.defaultAnimState.normalizedTime = beat01;
            this.SideBallRight.defaultAnimState.normalizedTime = beat01;

            // Ball
            float time = Time.time;
            // Each ball's phase in its cycle becomes a triangle wave that rises from 0 to 1 and
            // falls back: phase 0.25 gives 0.5, 0.5 gives 1, and 0.75 gives 0.5.
            float diffL = ( time - this.SideBallAnimStartTime_L ) / SideBallAnimTime_L;
            float diffR = ( time - this.SideBallAnimStartTime_R ) / SideBallAnimTime_R;
            float posBL = diffL % 1.0f;
            float posBR = diffR % 1.0f;

            posBL = ( 0.5f > posBL ) ? posBL * 2.0f : 1.0f - ( posBL - 0.5f ) * 2.0f;
            posBR = ( 0.5f > posBR ) ? posBR * 2.0f : 1.0f - ( posBR - 0.5f ) * 2.0f;

            // The wave is squeezed into the range 0.45 to 1 along the side, so it never drops
            // below 0.45: a wave value of 0.5 gives 0.725.
            float posBL01 = ( 0.45f + ( posBL * ( 1 - 0.45f ) ) );
            float posBR01 = ( 0.45f + ( posBR * ( 1 - 0.45f ) ) );
            float posBLAccel01 = this.Side2dSetting.ToAcceleration( posBL01 );
            float posBRAccel01 = this.Side2dSetting.ToAcceleration( posBR01 );
            Vector2 posBL2d = this.Side2dSetting.SampleTopToBottom( 0, posBLAccel01 );
            Vector2 posBR2d = this.Side2dSetting.SampleTopToBottom( 1, posBRAccel01 );
            this.SideBallLeftTrans.localPosition = posBL2d;
            this.SideBallRightTrans.localPosition = posBR2d;

            // Scale runs from 0.5 at an accelerated position of 0 to 1 at a position of 1.
            float scaleBL01 = 0.5f + ( posBLAccel01 * 0.5f );
            float scaleBR01 = 0.5f + ( posBRAccel01 * 0.5f );
            this.SideBallLeftTrans.localScale = new Vector3( scaleBL01, scaleBL01 );
            this.SideBallRightTrans.localScale = new Vector3( scaleBR01, scaleBR01 );
        }

        /// <summary>
        /// Switches fever entries when the level changes, then feeds gaugeValue to the selected
        /// gauge and to the life erase-back gauge, and toggles the siren. With force set, every
        /// change is applied without fades or gauge animation.
        /// </summary>
        public void RenderFeverAndLifeGauge( int feverLevel, float gaugeValue, bool force )
        {
            // Fever演出
            if ( feverLevel != this.FeverLevel || this.FeverFxSelected == null )
            {
                // Dropping levels hides every entry from the old level down to just above the new
                // one; going from 3 to 1 hides entries 3 and 2.
                if ( feverLevel < this.FeverLevel ) // 暑さが引いた
                {
                    for ( int loop = this.FeverLevel; loop > feverLevel; loop-- )
                    {
                        this.FeverFxs[ loop ].Hide( ( force ) ? 0 : this.FeverFadeOutTime );
                    }
                }
                else // 暑くなった
                {
                    // Rising levels fade out every entry from the old level up to just below the
                    // new one and leave it with a full gauge; going from 1 to 3 handles entries 1
                    // and 2. An unfocused entry is focused first, without a fade, so that Up runs
                    // its fade-out and text hide.
                    for ( int loop = this.FeverLevel; loop < feverLevel; ++loop )
                    {
                        if ( !this.FeverFxs[ loop ].IsFocused )
                        {
                            this.FeverFxs[ loop ].SetFocus( this, 0.0f );
                        }
                        this.FeverFxs[ loop ].Up( ( force ) ? 0 : this.FeverFadeOutTime );
                    }
                }

                // RAVE上昇表示
                if ( 2 <= feverLevel )
                {
                    // Levels 2 and up show the rave bonus; lower levels play its disappear clip if
                    // it was showing.
                    this.ShowTopRaveBonus();
                }
                else
                {
                    this.HideTopRaveBonus( false );
                }

                this.FeverLevel = feverLevel;
                // The new entry fades in unless force is set.
                this.FeverFxSelected = this.FeverFxs[ feverLevel ];
                this.FeverFxSelected.SetFocus( this, ( force ) ? 0.0f : this.FeverFadeInTime );
            }

            // Only the selected level's gauge receives gaugeValue.
            IngameRenderer.SetGauge( this.FeverFxSelected.Gauge, this.FeverFxSelected.GaugeAction, gaugeValue, force );

            
            // GAUGE反転
            if ( 0 == feverLevel )
            {
                // At level 0 the erase-back life gauge follows gaugeValue; at higher levels it is
                // snapped to full, but only while it or its action is still below 1.
                IngameRenderer.SetGauge( this.LifeGaugeEraseBack, this.LifeGaugeEraseBackAction, gaugeValue, force );
            }
            else if ( 1.0f > this.LifeGaugeEraseBack.Value || 1.0f > this.LifeGaugeEraseBackAction.Value )
            {
                IngameRenderer.SetGauge( this.LifeGaugeEraseBack, this.LifeGaugeEraseBackAction, 1.0f, true );
            }

            // The siren plays while the life gauge is under about one third.
            this.RenderGaugeSiren( 0.3334f > IngameView.CurrentLifeGaugeNormalized );
        }

        public void RenderFeverAndLifeGaugeFirst()
        {
            for ( int loop = 1, max = this.FeverFxs.Length; loop < max; ++loop )
            {
                this.FeverFxs[ loop ].Hide( 0.0f );
            }
            // If FeverLevel is already 1 with a selection, the level-change branch is skipped; the
            // explicit Up and SetFocus below then put entries 0 and 1 into their starting state.
            this.RenderFeverAndLifeGauge( 1, 0.0f, true );
            this.FeverFxs[ 0 ].Up( 0.0f );
            this.FeverFxs[ 1 ].SetFocus( this, 0.0f );
            this.HideTopRaveBonus( true );
        }

        public void CheckVisible( UICache cache )
        {
            cache.AnimationAutoHide();
        }

        public void RebuildArr( UICache[] arr, bool visible )
        {
            for ( int loop = 0, max = arr.Length; loop < max; ++loop )
            {
                arr[ loop ].Rebuild( visible );
            }
        }

        public void HideArr( UICache[] arr, bool isAnimation )
        {
            for ( int loop = 0, max = arr.Length; loop < max; ++loop )
            {
                if ( isAnimation )
                {
                    arr[ loop ].AnimationPlayAndShow( false );
                }
                else
                {
                    arr[ loop ].gameObject.SetActive( false );
                }
            }
        }

        // ここからレンダリングの処理
        #region レンダリング

        public void BeginRender()
        {
            // Opens every batch for this frame. EndRender closes the note and line batches and
            // LateUpdate closes the particle ones, so both must follow within the same frame.
            this.IsBeginRender = true; // 1フレームに複数回描画されないために必要

            this.NoteBatchSorter.BeginUpdate();

            this.NoteBatchSprite.BeginUpdate();
            this.LineBatchPolySprite.BeginUpdate();

            if ( IngameView.EnableRaveParticle )
            {
                this.ParticleBatchSorter.BeginUpdate();
                if ( this.FeverFxSelected.Particle )
                {
                    this.FeverFxSelected.Particle.PolySprite.BeginUpdate();
                }
                // Besides the selected level, entries that are still fading keep drawing
                // particles, so their fade-out stays visible.
                for ( int loop = 0; loop < this.FeverFxs.Length; ++loop )
                {
                    FeverFx fx = this.FeverFxs[ loop ];
                    if ( fx.IsFade && fx != this.FeverFxSelected && fx.Particle )
                    {
                        fx.Particle.PolySprite.BeginUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Closes the note and line batches, lets finished effects hide, and then updates the
        /// tracks, gauges, score tween and miss shake.
        /// </summary>
        public void EndRender( IngameView.TrackInfo[] useChannels )
        {
            // The sorter's order is computed once and shared by both batches; the line batch is
            // closed before the note batch.
            BetterList<UIBatchSprite.IBatchSpritable> sortedList = this.NoteBatchSorter.UpdateRenderingOrder();
            this.LineBatchPolySprite.EndUpdate( sortedList );
            this.NoteBatchSprite.EndUpdate( sortedList );
            this.NoteBatchSorter.EndUpdate();

            // Coolbombs and the judgement effects are handed to AnimationAutoHide once per frame.
            for ( int loop = 0, max = this.NoteCoolbombs.Length; loop < max; ++loop )
            {
                this.NoteCoolbombs[ loop ].AnimationAutoHide();
            }

            // 再生されている演出の表示を行い, 終了されたものは 非表示にしていきます
            for ( int loop = 0; loop < this.Judges.Length; loop++ )
            {
                JudgeFx jf = this.Judges[ loop ];
                jf.Text.AnimationAutoHide();
            }
            this.JudgeCardFxBase.AnimationAutoHide();
            // Good to SuperPerfect are tested by index, so Judges needs at least 4 entries. The
            // combo is hidden once none of these three texts is showing.
            if ( !this.Judges[ ( int )IngameView.JUDGEMENT.Good ].Text.gameObject.activeSelf &&
                !this.Judges[ ( int )IngameView.JUDGEMENT.Perfect ].Text.gameObject.activeSelf &&
                !this.Judges[ ( int )IngameView.JUDGEMENT.SuperPerfect ].Text.gameObject.activeSelf )
            { // JUST以下は、判定表示が終わっていれば、 常に非表示にしておきたい
                for ( int loop = 0; loop < this.Judges.Length; loop++ )
                {
                    JudgeFx jf = this.Judges[ loop ];
                    if ( null != jf.Combo.gameObject )
                    {
                        jf.Combo.AnimationPlayAndShow( false );
                    }
                }
            }

            this.CardBonus.Obj.AnimationAutoHide();

            // Renderを実行, こちらは, 判定に無関係, 非表示処理は別で(引数無し)
            this.RenderTrack( useChannels );
            this.RenderGauges();
            this.RenderTopScores();
            this.RenderMissShake();
        }

        /// <summary>
        /// Updates each touch track from its channel state: shown at full alpha while pressed, and
        /// played out once when released.
        /// </summary>
        void RenderTrack( IngameView.TrackInfo[] useChannels )
        {
            for ( int loop = 0, max = useChannels.Length; loop < max; ++loop )
            {
                IngameView.TrackInfo.TRACK_STATE state = useChannels[ loop ].State;

                // 何も行わない
                if ( IngameView.TrackInfo.TRACK_STATE.None == state )
                {
                    continue;
                }

                UICache track = this.TouchTracks[ loop ];

                // Released tracks play the out clip on the frame their alpha is still exactly 1,
                // and are handed to AnimationAutoHide on later frames.
                if ( IngameView.TrackInfo.TRACK_STATE.Free == state ||
                    IngameView.TrackInfo.TRACK_STATE.End == state ||
                    IngameView.TrackInfo.TRACK_STATE.Lost == state )
                {
                    if ( track.gameObject.activeSelf )
                    {
                        if ( 1.0f == track.sprite.alpha )
                        {
                            track.AnimationPlayAndShow( true );
                        }
                        else
                        {
                            track.AnimationAutoHide();
                        }
                    }
                }
                else
                {
                    // Any other non-None state counts as pressed: the out clip is stopped and the
                    // track is shown at full alpha, which also rearms the out clip for the next
                    // release.
                    if ( !track.gameObject.activeSelf || 1.0f != track.sprite.alpha )
                    {
                        track.animation.ForceStop( false );
                        track.gameObject.SetActive( true );
                        track.sprite.alpha = 1.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Advances the fever gauges from level 0 up to the current level, plus the life erase-back
        /// gauge.
        /// </summary>
        void RenderGauges()
        {
            for ( int loop = 0, max = this.FeverLevel + 1; loop < max; ++loop )
            {
                IngameRenderer.UpdateGauge( this.FeverFxs[ loop ].Gauge, this.FeverFxs[ loop ].GaugeAction );
            }

            IngameRenderer.UpdateGauge( this.LifeGaugeEraseBack, this.LifeGaugeEraseBackAction );
        }

        /// <summary>
        /// Example: counting from 1000 to 2000 with a 0.25 second delay, 0.1 seconds in gives rate
        /// 0.4 and shows 1400; the flag clears on the frame the rate reaches 1.
        /// </summary>
        void RenderTopScores()
        {
            if ( this.TopScoreAnim )
            {
                float elapsed = Time.time - this.TopScoreAnimStart;
                float rate = elapsed / this.TopScoreAnimDelayTime;
                float current = Mathf.Clamp01( rate );
                uint score = ( uint )( this.TopScoreOrigin + ( this.TopScoreTarget - this.TopScoreOrigin ) * current );
                this.TopScore.Value = score;
                if ( 1.0f == current )
                {
                    this.TopScoreAnim = false;
                }
            }
        }

        /// <summary>
        /// Runs only after a BeginRender in the same frame. It advances every fading fever entry
        /// and, when rave particles are enabled, drives particles for fading non-selected entries
        /// and the selected one, then closes the particle batches that BeginRender opened.
        /// </summary>
        void LateUpdate()
        {
            if ( !this.IsBeginRender )
            {
                return;
            }
            else
            {
                this.IsBeginRender = false;
            }

            // RaveParticle更新
            for ( int loop = 0; loop < this.FeverFxs.Length; ++loop )
            {
                FeverFx fx = this.FeverFxs[ loop ];
                if ( fx.IsFade )
                {
                    fx.Fade( this );

                    // 選択中のもの以外は空の時間で更新
                    if ( IngameView.EnableRaveParticle && fx != this.FeverFxSelected && fx.Particle )
                    {
                        fx.Particle.UpdateParticles( Time.time, true );
                        fx.Particle.RenderParticles();
                        fx.Particle.PolySprite.EndUpdate( this.ParticleBatchSorter.UpdateRenderingOrder() );
                    }
                }
            }
            if ( IngameView.EnableRaveParticle )
            {
                if ( this.FeverFxSelected.Particle )
                {
                    this.FeverFxSelected.Particle.UpdateParticles( Time.time, true );
                    this.FeverFxSelected.Particle.RenderParticles();
                    this.FeverFxSelected.Particle.PolySprite.EndUpdate( this.ParticleBatchSorter.UpdateRenderingOrder() );
                }

                this.ParticleBatchSorter.EndUpdate();
            }
        }

        /// <summary>
        /// Does nothing when the base has no game object or the bonus is already up.
        /// </summary>
        void ShowTopRaveBonus()
        {
            if ( null == this.TopRaveBonusBase.gameObject )
            {
                return;
            }

            if ( !this.IsShowTopRaveBonus )
            {
                this.TopRaveBonusBase.ChangeAnimByClipAndState( this.TopRaveBonusAppear, this.TopRaveBonusAppearState );
                this.TopRaveBonusBase.AnimationPlayAndShow( true );
                this.IsShowTopRaveBonus = true;
            }
        }

        /// <summary>
        /// force skips the disappear clip and turns the object off at once, even if it was not
        /// marked as showing.
        /// </summary>
        public void HideTopRaveBonus( bool force )
        {
            if ( null == this.TopRaveBonusBase.gameObject )
            {
                return;
            }
            if ( this.IsShowTopRaveBonus || force )
            {
                this.IsShowTopRaveBonus = false;
                if ( force )
                {
                    this.TopRaveBonusBase.gameObject.SetActive( false );
                }
                else
                {
                    this.TopRaveBonusBase.ChangeAnimByClipAndState( this.TopRaveBonusDisappear, this.TopRaveBonusDisappearState );
                    this.TopRaveBonusBase.AnimationPlayAndShow( true );
                }
            }
        }

        /// <summary>
        /// Sets the number and restarts its highlight animation when that effect has a game object.
        /// </summary>
        public void SetTopRaveBonus( uint bonus )
        {
            if ( null == this.TopRaveBonus )
            {
                return;
            }

            this.TopRaveBonus.Value = bonus;
            if ( null != this.TopRaveBonusEffect.gameObject )
            {
                this.TopRaveBonusEffect.animation.ForcePlay( true );
            }
        }

        /// <summary>
        /// The score text is shown in both cases; the mission block is shown only for a positive
        /// value.
        /// </summary>
        public void SetTopMission( uint value )
        {
            if ( null == this.TopMissionBase.gameObject )
            {
                return;
            }

            if ( 0 < value )
            {
                this.TopScoreText.gameObject.SetActive( true );
                this.TopMissionBase.gameObject.SetActive( true );

                if ( null != this.TopMission )
                {
                    this.TopMission.Value = value;
                }
            }
            else
            {
                this.TopScoreText.gameObject.SetActive( true );
                this.TopMissionBase.gameObject.SetActive( false );
            }
        }

        //演出：MISS音に合わせて横揺れ
        public void PlayMissShake()
        {
            // A shake that is already running is neither restarted nor extended.
            if ( !this.IsMissShakeAnimPlaying )
            {
                this.MissShakeAnimSecRemain = this.MissShakeAnimSec;
            }
        }

        /// <summary>
        /// Ends the shake and puts the shaken transform back at the origin.
        /// </summary>
        void StopMissShake()
        {
            this.MissShakeAnimSecRemain = 0.0f;
            this.MissShakeAnimTrans.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Moves the transform one step of the shake per frame and ends it when the time runs out.
        /// </summary>
        void RenderMissShake()
        {
            if ( !this.IsMissShakeAnimPlaying )
            {
                return;
            }

            float remainRate = ( this.MissShakeAnimSecRemain / this.MissShakeAnimSec );
            float falloff = Mathf.Pow( remainRate, this.MissShakeAnimAccel );
            float posX = falloff * this.MissShakeAnimPower;

            Vector3 localPos = this.MissShakeAnimTrans.localPosition;
            // The sign flips every frame, so the transform swings from side to side with size
            // Power × (remain / Sec)^Accel. Example: Sec 0.5 with 0.25 left, Accel 2 and Power 10
            // gives 10 × 0.25 = 2.5.
            localPos.x = ( 0 <= localPos.x ) ? -posX : posX;
            this.MissShakeAnimTrans.localPosition = localPos;

            // Time is counted down after the step is drawn, and the last step snaps the transform
            // back to zero.
            this.MissShakeAnimSecRemain -= Time.deltaTime;
            if ( 0.0f >= this.MissShakeAnimSecRemain )
            {
                this.StopMissShake();
            }
        }

        /// <summary>
        /// Changes the animation only when its playing state differs from on.
        /// </summary>
        public void RenderGaugeSiren( bool on )
        {
            if ( this.GaugeSiren.animation.isPlaying != on )
            {
                this.GaugeSiren.AnimationPlayAndShow( on );
            }
        }
        #endregion


        /// <summary>
        /// Builds each name from 'c' plus the index with at least one digit (0 gives c0, 12 gives
        /// c12), reusing one builder by cutting it back to the prefix.
        /// </summary>
        public void LoadCardSprites( int cardCount )
        {
            StringBuilder sb = new StringBuilder( 16 );
            sb.Append( 'c' );

            this.CardAtlasSprites = new FastArray<UIAtlas.Sprite>( cardCount );
            for ( int loop = 0; loop < cardCount; ++loop )
            {
                sb.Length = 1;
                sb.Append( loop.ToString( "D1" ) );
                this.CardAtlasSprites.Add( this.CardAtlas.GetSprite( sb.ToString() ) );
            }
        }
        /// <summary>
        /// Same scheme as LoadCardSprites, with a 'g' prefix, read from CardAtlas.
        /// </summary>
        public void LoadTierSprites( int tierCount )
        {
            StringBuilder sb = new StringBuilder( 16 );
            sb.Append( 'g' );

            this.TierAtlasSprites = new FastArray<UIAtlas.Sprite>( tierCount );
            for ( int loop = 0; loop < tierCount; ++loop )
            {
                sb.Length = 1;
                sb.Append( loop.ToString( "D1" ) );
                this.TierAtlasSprites.Add( this.CardAtlas.GetSprite( sb.ToString() ) );
            }
        }

        /// <summary>
        /// Takes the given list as is, instead of looking the names up.
        /// </summary>
        public void LoadCardSprites_FromLoadedData( FastArray<UIAtlas.Sprite> list )
        {
            this.CardAtlasSprites = list;
        }
        public void LoadTierSprites_FromLoadedData( FastArray<UIAtlas.Sprite> list )
        {
            this.TierAtlasSprites = list;
        }


        /// <summary>
        /// Stops any running card change first, so the three card slots are refreshed from a still
        /// state.
        /// </summary>
        public void ResetCardImage( int front, int frontTier, int frontStar, int rear, int rearTier, int rearStar, int temp, int tempTier, int tempStar )
        {
            this.StopCardChange();
            this.CardFront.Refresh( this, front, frontTier, frontStar );
            this.CardRear.Refresh( this, rear, rearTier, rearStar );
            this.CardTemp.Refresh( this, temp, tempTier, tempStar );
        }

        public void PlayCardChange()
        {
            this.CardBase.animation.ForcePlay( false );
        }

        public void StopCardChange()
        {
            this.CardBase.animation.ForceStop( true );
        }

        /// <summary>
        /// Also true when no card change was ever started.
        /// </summary>
        public bool IsPlayCardChangeEnd()
        {
            return !this.CardBase.animation.isPlaying;
        }

        /// <summary>
        /// frontTier + 1 indexes the five tier colour arrays and SideBallSprites, so frontTier -1
        /// uses entry 0.
        /// </summary>
        public void SetCardTierColor( int frontTier )
        {
            int tier = frontTier + 1;

            this.CurrentTierColor = this.CardTierColors[ tier ];
            this.CurrentTierColorEff = this.CardTierColorsEff[ tier ];
            this.CurrentTierColorDark = this.CardTierColorsDark[ tier ];
            this.CurrentTierColorFont = this.CardTierColorsFont[ tier ];
            this.CurrentTierColorGlow = this.CardTierColorsGlow[ tier ];

            this.BottomBar.sprite.color = this.CurrentTierColor;
            Color color = this.CurrentTierColorGlow;
            this.TrackGlowL.sprite.color = color;
            this.TrackGlowR.sprite.color = color;
            color = this.CurrentTierColorEff;
            // Effect sprites keep their current alpha and take only the new tint's RGB; SideEffs
            // and SideEffsColor must be at least as long as Sides.
            color.a = this.BottomBarEff.sprite.alpha;
            this.BottomBarEff.sprite.color = color;
            this.BottomBarEffColor.Color = color;
            for ( int loop = 0; loop < this.Sides.Length; loop++ )
            {
                this.Sides[ loop ].sprite.color = this.CurrentTierColorDark;
                color = this.CurrentTierColorEff;
                color.a = this.SideEffs[ loop ].sprite.alpha;
                this.SideEffs[ loop ].sprite.color = color;
                this.SideEffsColor[ loop ].Color = color;
            }

            // Only tier index 4 turns the gold bottom on.
            this.CardBottomGold.gameObject.SetActive( ( 4 == tier ) );

            this.SideBallLeft.sprite.sprite = this.SideBallSprites[ tier ];
            this.SideBallRight.sprite.sprite = this.SideBallSprites[ tier ];
        }

    }
}
