/*
 * Holds the signed-in player's account as plain settable values. Each currency has a paid and a
 * free count, kept as separate fields, just as ItemCategory lists each with a FREE_ counterpart.
 */
using com.quaretra.project.client.model.type;

namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// The signed-in player; lastLogin and lastHeadphoneCharge are milliseconds since 1970 (UTC).
    /// </summary>
    public class Player
    {
        public long objectID { get; set; }
        public long lastLogin { get; set; }
        public string nickname { get; set; }
        public int nicknameChanger { get; set; }
        public Channel channel { get; set; }
        public Language language { get; set; }
        /// <summary>
        /// Nullable, so the player may have no profile image code at all.
        /// </summary>
        public short? profileImage { get; set; }
        public TutorialStep tutorialStep { get; set; }
        public long lastHeadphoneCharge { get; set; }
        public int headphone { get; set; }
        public int freeHeadphone { get; set; }
        public int rhythmPoint { get; set; }
        public int freeRhythmPoint { get; set; }
        public int diamond { get; set; }
        public int freeDiamond { get; set; }
        public int cardInvenExpandCount { get; set; }
        public int maxCardInvenCount { get; set; }
    }
}
