/*
 * Pairs an integer N with a ManualResetEvent; both are set once in the constructor and exposed
 * through read-only properties.
 */
using System.Threading;

namespace MilaBex.FileFormats.FMTank
{
    public class WorkerObject
    {
        private int _n;
        private ManualResetEvent _doneEvent;

        public int N
        {
            get { return _n; }
        }

        public ManualResetEvent DoneEvent
        {
            get { return _doneEvent; }
        }

        public WorkerObject(int n, ManualResetEvent doneEvent)
        {
            _n = n;
            _doneEvent = doneEvent;
        }
    }
}
