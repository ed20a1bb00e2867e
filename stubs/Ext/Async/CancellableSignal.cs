// Stand-in for the Ext framework's CancellableSignal: asks its function (and its parent signal, if any) whether the
// work was cancelled; with a check interval of n, the function is asked at every n-th read and its answer kept between.
namespace Ext.Async
{
    public class CancellableSignal
    {
        public delegate bool BooleanFunction();

        private readonly BooleanFunction isCancelled;
        private readonly CancellableSignal parent;
        private readonly int checkInterval;
        private int reads;
        private bool cancelled;

        public CancellableSignal(BooleanFunction isCancelled) : this(isCancelled, null, 1)
        {
        }

        public CancellableSignal(BooleanFunction isCancelled, CancellableSignal parent, int checkInterval)
        {
            this.isCancelled = isCancelled;
            this.parent = parent;
            this.checkInterval = checkInterval;
        }

        public bool IsCancelled
        {
            get
            {
                if (reads++ % checkInterval == 0)
                {
                    cancelled = isCancelled != null && isCancelled();
                }
                return cancelled || (parent != null && parent.IsCancelled);
            }
        }
    }
}
