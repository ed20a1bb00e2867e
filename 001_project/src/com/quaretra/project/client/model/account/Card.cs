using com.quaretra.project.client.model.type;

namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// A card the player owns, as the server lists it: its kind (cardCode) and grade, the artist it
    /// belongs to, its stats, its large image's URL and whether it is equipped.
    /// </summary>
    public class Card
    {
        public long objectID { get; set; }
        public int cardCode { get; set; }
        public CardGrade grade { get; set; }
        public short ArtistCode { get; set; }
        public int[] stats { get; set; }
        public string largeImage { get; set; }
        public bool equip { get; set; }
    }
}
