using System.Collections.Generic;
using com.quaretra.project.app.view.sub;

namespace com.quaretra.project.app.view.popup
{
    /// <summary>
    /// Reveals the cards of a pack or sheet. Its buttons are OK (0), Next (1) and Equip (2); Equip,
    /// or any button when autoEquip is on, asks for the new cards to be equipped.
    /// </summary>
    public class CardGetPopup : Popup
    {
        public new class Params : Popup.Params
        {
            public string btnNextText;
            public string btnEquipText;
            public string touchText;
            public string openNormalSound;
            public string openPremiumSound;
            public string receiveWindSound;
            public string cardReceiveSound;
            public string equipSound;
            public List<CardLargeView.Params> itemParams;
            public int itemSpriteIndex;
            public TYPE itemType;
            public bool autoEquip;
        }

        public enum TYPE
        {
            Normal,
            Premium,
            One,
        }

        public class Result
        {
            public bool isEquip;
        }

        protected override object ResultOf(int index)
        {
            return new Result() { isEquip = index == 2 || ((Params)param).autoEquip };
        }
    }
}
