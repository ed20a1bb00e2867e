using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// Shows a number with one sprite a digit: the sprites under it, ones first, each named
    /// SpriteNamePrefix and the digit. Digits above the highest one that is not 0 are hidden.
    /// </summary>
    public class UINumber : MonoBehaviour
    {
        public string SpriteNamePrefix = "num_";

        UISprite[] digits;
        uint value;

        public bool IsInit { get; private set; }

        public uint Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
                if ( this.IsInit )
                {
                    this.Refresh();
                }
            }
        }

        public void Init()
        {
            this.digits = this.GetComponentsInChildren<UISprite>( true );
            this.IsInit = true;
            this.Refresh();
        }

        void Refresh()
        {
            uint rest = this.value;
            for ( int loop = 0, max = this.digits.Length; loop < max; ++loop )
            {
                UISprite digit = this.digits[ loop ];
                digit.enabled = ( 0 == loop || 0 != rest );
                digit.sprite = digit.atlas.GetSprite( this.SpriteNamePrefix + ( rest % 10 ) );
                rest /= 10;
            }
        }
    }
}
