/*
 * Initialises every UISpriteColor on this object or beneath it, inactive ones included, then flags
 * the group as initialised.
 */
using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// The sprite colours under one object, made ready together.
    /// </summary>
    public class UISpriteColorGroup : MonoBehaviour
    {
        UISpriteColor[] colors;

        public bool IsInited { get; private set; }

        public void Init()
        {
            this.colors = this.GetComponentsInChildren<UISpriteColor>( true );
            for ( int loop = 0, max = this.colors.Length; loop < max; ++loop )
            {
                // The check stops a later Init from initialising any colour twice, and Init does
                // rescan the children each time it runs.
                if ( !this.colors[ loop ].IsInited )
                {
                    this.colors[ loop ].Init();
                }
            }
            this.IsInited = true;
        }
    }
}
