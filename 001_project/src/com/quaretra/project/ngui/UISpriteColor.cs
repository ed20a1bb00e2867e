/*
 * Sets every UIWidget found under the object at Init to one colour. That colour is rebuilt
 * whenever Color, Alpha or ForceAlpha is set.
 */
using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// Colours the widgets under it: Color, with its alpha scaled by Alpha and ForceAlpha.
    /// </summary>
    public class UISpriteColor : MonoBehaviour
    {
        [SerializeField]
        Color color = Color.white;
        [SerializeField]
        float alpha = 1.0f;
        /// <summary>
        /// Not serialized, unlike color and alpha, so it starts at 1 on every load.
        /// </summary>
        float forceAlpha = 1.0f;
        UIWidget[] widgets;

        public bool IsInited { get; private set; }

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; this.Apply(); }
        }

        public float Alpha
        {
            get { return this.alpha; }
            set { this.alpha = value; this.Apply(); }
        }

        public float ForceAlpha
        {
            get { return this.forceAlpha; }
            set { this.forceAlpha = value; this.Apply(); }
        }

        public void Init()
        {
            // Widgets are gathered once, inactive ones included. Widgets added later stay
            // uncoloured until Init runs again.
            this.widgets = this.GetComponentsInChildren<UIWidget>( true );
            this.IsInited = true;
            this.Apply();
        }

        public void ForceUpdate( Color color )
        {
            this.Color = color;
        }

        void Apply()
        {
            // Setters called before Init still store their value, and Init then applies the latest
            // one.
            if ( !this.IsInited )
            {
                return;
            }
            Color color = this.color;
            // Only alpha is scaled, and RGB stay as set. For example, an alpha of 0.8 with Alpha
            // 0.5 and ForceAlpha 0.5 gives 0.8 × 0.25 = 0.2.
            color.a *= this.alpha * this.forceAlpha;
            for ( int loop = 0, max = this.widgets.Length; loop < max; ++loop )
            {
                this.widgets[ loop ].color = color;
            }
        }
    }
}
