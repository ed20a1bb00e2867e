/*
 * The type of Player.language; Japanese is pinned to 1.
 */
namespace com.quaretra.project.client.model.type
{
    public enum Language
    {
        Japanese = 1,
    }
}
