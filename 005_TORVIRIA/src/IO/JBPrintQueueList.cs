/*
 * Keeps an observable collection of the machine's print queues, sorted by Name. Queues are matched
 * by FullName rather than by reference. That lets Update apply a fresh scan while keeping the
 * instances already held: it removes queues that disappeared and inserts new ones at their sorted
 * place. The scan in GetCurrentPrintQueues runs synchronously through Update or through
 * UpdateAsync. UpdateAsync applies the result with Update and reports success or failure to an
 * optional callback.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Text.RegularExpressions;

using TORVIRIA.Threading;

namespace TORVIRIA.IO
{
    public class JBPrintQueueList : ObservableCollection<PrintQueue>
    {
        public bool HasPrinters { get { return (this.Count > 0); } }

        /// <summary>
        /// With the default true, the constructor scans the installed printers synchronously.
        /// </summary>
        public JBPrintQueueList(bool initialize = true)
        {
            if (initialize)
                Update();
        }

        #region "Default printer"

        public PrintQueue Default
        {
            get
            {
                // The result is the list's own instance with the same FullName as the system
                // default, so it is null when that queue isn't in the list, for example before the
                // first Update.
                using (LocalPrintServer printServer = new LocalPrintServer())
                {
                    var _defaultInLocalServer = printServer.DefaultPrintQueue;

                    // A system without a default printer has none to find.
                    return _defaultInLocalServer == null ? null : FindEqual(_defaultInLocalServer);
                }
            }
        }

        #endregion "Default printer"

        #region "Equal Searcher"

        public PrintQueue FindEqual(PrintQueue testItem)
        {
            return FindEqual(this, testItem);
        }

        public static PrintQueue FindEqual(IEnumerable<PrintQueue> searchMe, PrintQueue testItem)
        {
            // Linear search returning the first item whose FullName equals the test item's.
            foreach (var _item in searchMe)
                if (_item.FullName.Equals(testItem.FullName))
                    return _item;
            return null;
        }

        public static bool ContainsEqual(IEnumerable<PrintQueue> searchMe, PrintQueue testItem)
        {
            return null != FindEqual(searchMe, testItem);
        }

        public bool ContainsEqual(PrintQueue testItem)
        {
            return null != FindEqual(testItem);
        }

        #endregion "Equal Searcher"

        #region "Current Printqueues"

        public static List<PrintQueue> GetCurrentPrintQueues()
        {
            LocalPrintServer localPrintServer = new LocalPrintServer();
            var result = new List<PrintQueue>();
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                // Names of the form \\server\queue are split into machine and queue. Example:
                // \\srv\Laser gives machine \\srv and queue Laser, opened through a PrintServer
                // for that machine. Any other name is looked up on the local print server.
                Match networkPrinterMatch = Regex.Match(printer, @"(?<machine>\\\\.*?)\\(?<queue>.*)");
                PrintQueue printQueue = networkPrinterMatch.Success
                    ? new PrintServer(networkPrinterMatch.Groups["machine"].Value).
                        GetPrintQueue(networkPrinterMatch.Groups["queue"].Value)
                    : localPrintServer.GetPrintQueue(printer);
                if (null != printQueue)
                   JBPrintQueueList.SortedAddToList(result, printQueue);
            }

            return result;
        }

        #endregion "Current Printqueues"

        public void UpdateAsync(JBPrintQueueListUpdateCompletedHandler callback = null, object sender = null)
        {
            Async.Run(
                        (s, e) => { e.Result = GetCurrentPrintQueues(); },
                        (ss, ee) =>
                        {
                            // A thrown error, a missing result or a result of another type all
                            // reach the callback as an error; without a callback they are dropped.
                            if (null != ee.Error || null == ee.Result || !(ee.Result is List<PrintQueue>))
                            {
                                if (null != callback)
                                    callback(sender, new JBPrintQueueListUpdateCompletedEventArgs(ee.Error != null ? ee.Error : new System.Exception("UpdateAsync: no Result")));
                            }
                            else
                            {
                                var _Liste = (ee.Result as List<PrintQueue>);
                                // The collection is changed only here in the completion step, not
                                // in the step that builds the new list.
                                this.Update(_Liste);
                                if (null != callback)
                                    callback(sender, new JBPrintQueueListUpdateCompletedEventArgs());
                            }
                        });
        }

        #region "Sort"

        internal static PrintQueue SortedAddToList(IList<PrintQueue> AddToMe, PrintQueue AddMe)
        {
            // Inserts before the first item whose Name sorts after the new one, so items with
            // equal names keep the order they were added in. Example: with A and C held, B goes to
            // index 1.
            for (int i = 0; i < AddToMe.Count; i++)
            {
                if (AddMe.Name.CompareTo(AddToMe[i].Name) < 0)
                {
                    AddToMe.Insert(i, AddMe);
                    break;
                }
            }

            // If no later name was found, the item is appended at the end; the Contains check
            // keeps an item already inserted by the loop from being added twice.
            if (!AddToMe.Contains(AddMe))
                AddToMe.Add(AddMe);

            return AddMe;
        }

        public PrintQueue Add(PrintQueue AddMe)
        {
            return SortedAddToList(this, AddMe);
        }

        #endregion "Sort"

        public void Update(IEnumerable<PrintQueue> NewList = null)
        {
            List<PrintQueue> _NewList = new List<PrintQueue>();

            if (null == NewList)
                _NewList = GetCurrentPrintQueues();
            else
                _NewList = NewList.ToList();

            // Iterates a copy because removing from the collection while enumerating it would
            // throw.
            foreach (var _Item in this.ToList())
            {
                if (!ContainsEqual(_NewList, _Item))
                    this.Remove(_Item);
            }

            foreach (PrintQueue _NewItem in _NewList)
            {
                // Goes through this class's Add, so new queues land at their sorted position.
                if (!this.ContainsEqual(_NewItem))
                    this.Add(_NewItem);
            }
        }
    }
}
