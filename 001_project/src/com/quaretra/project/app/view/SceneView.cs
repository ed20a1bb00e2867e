namespace com.quaretra.project.app.view
{
    /// <summary>
    /// The view that fills a scene, as against the bars and cells laid over it.
    /// </summary>
    public class SceneView : View
    {
    }
}
