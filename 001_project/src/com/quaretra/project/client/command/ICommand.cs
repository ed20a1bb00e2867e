namespace com.quaretra.project.client.command
{
    /// <summary>
    /// Base of the request commands: every command sends through the one shared client.
    /// </summary>
    public abstract class ICommand
    {
        protected static readonly Client client = new Client();

        protected ICommand()
        {
        }
    }
}
