/*
 * Declares the handler signature for print queue list update completion events.
 */
namespace TORVIRIA.IO
{
    public delegate void JBPrintQueueListUpdateCompletedHandler(object sender, JBPrintQueueListUpdateCompletedEventArgs e);
}
