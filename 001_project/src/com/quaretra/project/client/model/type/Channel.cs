/*
 * The type of Player.channel, the channel the player is on.
 */
namespace com.quaretra.project.client.model.type
{
    public enum Channel
    {
    }
}
