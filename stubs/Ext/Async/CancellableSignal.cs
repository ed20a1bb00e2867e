// Stand-in for the Ext framework's CancellableSignal: asks its function, each time, whether the work was cancelled.
namespace Ext.Async
{
    public class CancellableSignal
    {
        public delegate bool BooleanFunction();

        private readonly BooleanFunction isCancelled;

        public CancellableSignal(BooleanFunction isCancelled)
        {
            this.isCancelled = isCancelled;
        }

        public bool IsCancelled
        {
            get { return isCancelled != null && isCancelled(); }
        }
    }
}
