namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// The player's challenge; a musicID of 0 or below means none is running.
    /// </summary>
    public class Challenge
    {
        public short musicID { get; set; }
    }
}
