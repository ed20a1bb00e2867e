/*
 * The type of Player.tutorialStep; NONE is 0, so an unset step reads NONE.
 */
namespace com.quaretra.project.client.model.type
{
    public enum TutorialStep
    {
        NONE = 0,
    }
}
