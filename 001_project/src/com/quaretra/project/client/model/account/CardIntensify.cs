namespace com.quaretra.project.client.model.account
{
    /// <summary>
    /// The answer to a card upgrade or intensify.
    /// </summary>
    public class CardIntensify
    {
    }
}
