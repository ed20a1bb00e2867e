namespace com.quaretra.project.app.view
{
    /// <summary>
    /// Something a screen waits for before it goes on, such as a view still loading its images.
    /// </summary>
    public interface IWaitable
    {
        bool IsDone { get; }
    }
}
