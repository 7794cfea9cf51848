/*
 * Result of JBPrintQueueList.UpdateAsync; the update counts as successful exactly when no Error is
 * set.
 */
using System;

namespace TORVIRIA.IO
{
    public class JBPrintQueueListUpdateCompletedEventArgs : EventArgs
    {
        public bool CompletedSuccessFull { get { return (null == Error); } }

        public Exception Error { get; internal set; }

        public JBPrintQueueListUpdateCompletedEventArgs(Exception e = null)
        {
            this.Error = e;
        }
    }
}
