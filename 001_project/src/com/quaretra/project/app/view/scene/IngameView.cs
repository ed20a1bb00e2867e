/*
 * Keeps the in-game screen's shared switches and values as statics, beside plain data types for
 * judgements, tracks and notes. Because the statics belong to the class, every reader sees one
 * value, and that value outlives any single IngameView.
 */
using UnityEngine;

namespace com.quaretra.project.app.view.scene
{
    public class IngameView : MonoBehaviour
    {
        public static bool EnableRaveParticle = true;
        public static bool EnableHud = true;
        /// <summary>
        /// The tier of the card in front, from -1.
        /// </summary>
        public static int CurrentCardTier;
        /// <summary>
        /// Starts at 1.0 and, being static, holds whatever was last written to it.
        /// </summary>
        public static float CurrentLifeGaugeNormalized = 1.0f;

        public enum JUDGEMENT
        {
            /// <summary>
            /// None sits below Miss, so an unjudged note compares lower than any grade. The grades
            /// rise from Miss at 0 to SuperPerfect at 3.
            /// </summary>
            None = -1,
            Miss = 0,
            Good = 1,
            Perfect = 2,
            SuperPerfect = 3,
        }

        public class TrackInfo
        {
            public enum TRACK_STATE
            {
                None,
                Begin,
                Hold,
                Free,
                End,
                Lost,
            }

            public TRACK_STATE State;
        }

        /// <summary>
        /// The pieces of one long note share its LongInfo.
        /// </summary>
        public class LongInfo
        {
            /// <summary>
            /// The pieces share one object, so setting IsMiss through any piece shows on all of
            /// them.
            /// </summary>
            public bool IsMiss;
        }

        public class Note
        {
            public int Id;
            public int ChannelId;
            public int Tick;
            public int TickCali;
            public bool IsLongNote;
            public bool IsLongStart;
            public bool IsLongMiddle;
            public bool IsLongEnd;
            public LongInfo LongInfo;
            public bool IsSpecial;
            public int SpecialType;
            /// <summary>
            /// A note stays at None until something writes its grade.
            /// </summary>
            public JUDGEMENT Judge = JUDGEMENT.None;
            public bool IsView;

            // Set by IngameRenderer.UpdateNotePosition: 0 at the top of the view, 1 on the judge line.
            public float Pos01;
            public float PosCali01;
            public float PosAccel01;
            public float PosCaliAccel01;
            public Vector2 Pos2d;
            public Vector2 PosCali2d;
            public Vector2 Size2d;
            public Vector2 RenderSize2d;
            public Vector2 TouchSize2d;
            public Rect Rect2d;
            public Rect TouchRect2d;
        }
    }
}
