namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// The player's record of one music.
    /// </summary>
    public class Record
    {
        public short musicID { get; set; }
    }
}
