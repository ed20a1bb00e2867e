namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// A card the player owns, as the server lists it.
    /// </summary>
    public class Card
    {
        public long objectID { get; set; }
    }
}
