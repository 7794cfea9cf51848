/*
 * Contract for running background work through DoWork and RunWorkerCompleted handlers, with a
 * settable caption, content text and cancel support flag.
 */
using System;
using System.ComponentModel;

namespace TORVIRIA.Interfaces
{
    public interface IRunAsync
    {
        void SetCaption(String Caption);
        void SetContent(String Content);
        void SetSupportsCancel(bool SupportsCancel);
        void RunAsync(DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler RunWorkerCompleted, Object Argument = null);
    }
}
