namespace com.quaretra.project.app.view.popup
{
    /// <summary>
    /// Shows one reward: an unlock, or an amount of diamonds, rhythm points (with their bonuses) or
    /// headphones.
    /// </summary>
    public class RewardPopup : Popup
    {
        public new class Params : Popup.Params
        {
            public TYPE type;
            public int value;
            public Bonus burningTime;
            public Bonus comeback;
        }

        public enum TYPE
        {
            Unlock,
            Diamond,
            RhythmPoint,
            Headphone,
        }

        public class Bonus
        {
            public bool isValid;
            public int bonus;
            public string text;
        }
    }
}
