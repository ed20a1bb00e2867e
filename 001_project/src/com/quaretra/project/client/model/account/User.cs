namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// Another player, as the server finds them by nickname.
    /// </summary>
    public class User
    {
        public long objectID { get; set; }
        public string nickname { get; set; }
    }
}
