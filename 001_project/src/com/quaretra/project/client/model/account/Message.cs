namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// A message in the player's inbox.
    /// </summary>
    public class Message
    {
        public long objectID { get; set; }
    }
}
