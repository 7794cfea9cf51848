/*
 * A WPF control that lays out page contents on a chosen DIN paper size with margins, shows them in
 * a preview viewer and sends them as XPS to a selected print queue. When the control is loaded it
 * reads the paper table, fills the printer and duplex lists, restores the last selections and
 * margins from the per-window settings store, and hooks change notifications. Any change to paper,
 * orientation or a margin sets IsRenderingCommited to false, which enables the preview command.
 * Setting DataTable, or running the preview command, calls RenderTable: it empties the page
 * contents, runs TableConverter, then RenderPages builds a fresh FixedDocument and marks it
 * committed. Printing renders first if the preview is stale and then calls DoPrint, which writes
 * that FixedDocument. Settings are saved back when the host window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using TORVIRIA.Modules.Printing.Internal;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using TORVIRIA.Modules.WindowPositioning;
using System.Reflection;
using TORVIRIA.GUI.WPF.Controls;
using System.Globalization;

namespace TORVIRIA.Modules.Printing {
    /// <summary>
    /// Erbt von UserControl
    /// Implementiert <c>INotifyPropertyChanged</c>
    /// </summary>
    public partial class PrintControl : UserControl, INotifyPropertyChanged {
        /// <summary>
        /// Das FD für die vorschau
        /// </summary>
        private FixedDocument FD;

        /// <summary>
        /// Static command objects; the PrintPreviewCommandBinding_ and PrintCommandBinding_
        /// handlers below decide when each one can run and what it does.
        /// </summary>
        public static RoutedCommand PrintPreviewCommand = new RoutedCommand();
        public static RoutedCommand PrintCommand = new RoutedCommand();

        
        /// <summary>
        /// Write-only counterpart of the PageMargin setter; each value is written with the current
        /// culture's ToString, and once the text hooks from Loaded exist, the text change marks the
        /// preview stale.
        /// </summary>
        public Thickness Raender { set { this.MarginLeft.Text = value.Left.ToString(); this.MarginRight.Text = value.Right.ToString(); this.MarginTop.Text = value.Top.ToString(); this.MarginBottom.Text = value.Bottom.ToString(); } }
        
        /// <summary>
        /// True, wenn die Vorschau aktuell ist.
        /// </summary>
        private bool _IsRenderingCommited = false;
        /// <summary>
        /// Raises PropertyChanged only when the value actually flips; RenderPages sets it to true,
        /// and OnValueChanged sets it to false after any paper, orientation or margin edit.
        /// </summary>
        public bool IsRenderingCommited {
            get { return this._IsRenderingCommited; }
            set {
                if (_IsRenderingCommited != value) {
                    _IsRenderingCommited = value;
                    this.NotifyPropertyChanged("IsRenderingCommited");
                }
            }
        }

        /// <summary>
        /// Implementiert <c>INotifyPropertyChanged</c>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Wendet das PropertyChanged zu.
        /// </summary>
        private void NotifyPropertyChanged(String info) {
            // With no subscribers the event field is null, so raising it unchecked would throw.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Enthält alle Paper die angeboten werden (DIN A4 profi)
        /// </summary>
        private DataTable PaperSizes;

        private List<String> papers = new List<string>();
        /// <summary>
        /// One element per page, in page order; RenderPages places each element in the grid of its
        /// own new page.
        /// </summary>
        private List<UIElement> pageContents = new List<UIElement>();
        /// <summary>
        /// FixedPages from the last render, kept so that their content can be detached before the
        /// next render reuses the same elements.
        /// </summary>
        private List<FixedPage> pages = new List<FixedPage>();

        /// <summary>
        /// Die printqueue, auf die gedruckt wird
        /// </summary>
        public PrintQueue printQueue {
            get {
                // SelectedIndex is -1 while nothing is chosen, for example before UpdatePrinters
                // has filled the list, and the getter then falls back to the default queue.
                if (PrinterCB.SelectedIndex != -1) {
                    return (PrintQueue)((ComboBoxItem)this.PrinterCB.SelectedItem).DataContext;
                } else {
                    return TORVIRIA.IO.Print.Queues.Default;
                }
            }
            set {
                // Matches on FullName against the queue stored in each item's DataContext; if no
                // item matches, the current selection is left unchanged.
                foreach (ComboBoxItem piItem in this.PrinterCB.Items) {
                    if (((PrintQueue)piItem.DataContext).FullName == value.FullName) {
                        this.PrinterCB.SelectedItem = piItem;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gibt die aktuell gewählte seite zurück.
        /// </summary>
        public TORVIRIA.Modules.Printing.Internal.Page.DINPage SelectedPaper {
            get {
                // Uses cBPaper's index as a row index into PaperSizes, which holds while the combo
                // shows PaperSizes.DefaultView in row order; landscape returns the stored page
                // converted by ToLandscape.
                if (!IsLandscape) {
                    return (TORVIRIA.Modules.Printing.Internal.Page.DINPage)PaperSizes.Rows[cBPaper.SelectedIndex]["Object"];
                } else {
                    return ((TORVIRIA.Modules.Printing.Internal.Page.DINPage)PaperSizes.Rows[cBPaper.SelectedIndex]["Object"]).ToLandscape();
                }
            }
        }

        /// <summary>
        /// Gibt zurück, ob "Querformat" gewählt ist.
        /// </summary>
        public bool IsLandscape {
            get {
                // Only index 1 counts as landscape; every other index, including -1 with nothing
                // selected, counts as portrait.
                return cBOrientation.SelectedIndex == 1;
            }
        }

        /// <summary>
        /// Fügt einen neuen Seiteninhalt hinzu
        /// </summary>
        /// <param name="pageContent">Das Element, welches als Seiteninhalt hinzugefügt werden soll.</param>
        public void AddPage(UIElement pageContent) {
            // Only stores the element; nothing appears in the preview until RenderPages runs.
            pageContents.Add(pageContent);
        }
        
        /// <summary>
        /// Entfernt has Element pageContent aus dem Printcontrol (also wenn es als Seiteninhalt hinzugefügt war)
        /// </summary>
        /// <param name="pageContent">Das Element, welches entfernt werden soll.</param>
        public void RemovePage(UIElement pageContent) {
            // Removes the first occurrence only and does nothing if the element is not in the
            // list.
            pageContents.Remove(pageContent);
        }

        /// <summary>
        /// Entfernt alle Seiten.
        /// </summary>
        public void ClearPages() {
            // Empties only the content list; the preview keeps showing the old document until the
            // next render.
            this.pageContents.Clear();
        }

        /// <summary>
        /// Fügt neue Elemente als Seiteninhalt hinzu.
        /// </summary>
        /// <param name="_pageContents">Die Elemente, die hinzugefügt werden sollen.</param>
        public void AddPages(List<UIElement> _pageContents) {
            this.pageContents.AddRange(_pageContents);
        }

        /// <summary>
        /// Gibt die Ränder zurück.
        /// </summary>
        public Thickness PageMargin {
            get {
                // Returns a zero Thickness while any margin box does not exist yet.
                if (this.MarginLeft == null || this.MarginTop == null || this.MarginRight == null || this.MarginBottom == null) {
                    return new Thickness();
                }
                // The Thickness constructor takes left, top, right, bottom in that order.
                return new Thickness(this.MarginLeft.GetValue(), this.MarginTop.GetValue(), this.MarginRight.GetValue(), this.MarginBottom.GetValue());
            }
            set {
                this.MarginLeft.Text = value.Left.ToString();
                this.MarginRight.Text = value.Right.ToString();
                this.MarginTop.Text = value.Top.ToString();
                this.MarginBottom.Text = value.Bottom.ToString();
            }
        }

        /// <summary>
        /// Rendert die Seiten neu, wenn z.B. die Renderungseinstellungen sich ändern.
        /// </summary>
        private void RenderPages() {
            // Clears each old page's grid first so that the content elements lose their old
            // parent; a WPF element can have only one parent, so it could not be added to a new
            // page grid otherwise.
            foreach (FixedPage page in pages) {
                ((Grid)page.Children[0]).Children.Clear();
                page.Children.Clear();
            }
            pages.Clear();
            FD = new FixedDocument();

            foreach (UIElement pageObject in pageContents) {
                // NewPage takes the margins in the order left, right, bottom, top, which differs
                // from the Thickness order used in PageMargin.
                PageContent pc = this.SelectedPaper.NewPage(this.MarginLeft.GetValue(), this.MarginRight.GetValue(), this.MarginBottom.GetValue(), this.MarginTop.GetValue());
                // Expects the first child of each new page to be the Grid that receives the
                // content.
                Grid g = (Grid)pc.Child.Children[0];                
                this.pages.Add(pc.Child);
                g.Children.Add(pageObject);
                FD.Pages.Add(pc);
            }
            // The viewer gets the new document, and only then is the preview marked current.
            this.PreviewViewer.Document = FD;
            this.IsRenderingCommited = true;
        }

        /// <summary>
        /// Converts centimetres to WPF units of 1/96 inch, using 0.393700787 inches per centimetre;
        /// for example, 2 cm becomes 2 × 96 × 0.3937 ≈ 75.59.
        /// </summary>
        private double cmTodots(double cm) {
            return cm * 96 * 0.393700787;
        }

        /// <summary>
        /// Each getter reads a margin box, which holds centimetres, and returns it in 1/96-inch
        /// units through cmTodots.
        /// </summary>
        public double get_marginBottom_size() { return cmTodots(this.MarginBottom.GetValue()); }
        public double get_margin_Top_size() { return cmTodots(this.MarginTop.GetValue()); }
        public double get_margin_Left_size() { return cmTodots(this.MarginLeft.GetValue()); }
        public double get_margin_Right_size() { return cmTodots(this.MarginRight.GetValue()); }

        /// <summary>
        /// Gibt die größe der Seite zurück, wenn Querformat gedruckt wird: Ausgabe Breite = Höhe des Papiers und Höhe = Breite
        /// </summary>
        /// <returns>Die Seitengröße in Zoll.</returns>
        public Size getPageSize() {
            // Returns an empty 0 by 0 size while the duplex list has no selection; otherwise it
            // re-renders the preview as a side effect before the size is worked out.
            Size res = new Size();
            if (this.DuplexCB == null || this.DuplexCB.SelectedItem == null) {
                return res;
            }

            this.RenderPages();

            PrintTicket pTicket = printQueue.DefaultPrintTicket;
            pTicket.PageOrientation = IsLandscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            pTicket.Duplexing = (Duplexing)((ComboBoxItem)this.DuplexCB.SelectedItem).DataContext;
            // The media size is built from the selected paper's Width.dots and Height.dots, so it
            // is always in portrait order, and the orientation is set separately on the ticket.
            pTicket.PageMediaSize = new PageMediaSize(((TORVIRIA.Modules.Printing.Internal.Page.DINPage)((DataRowView)cBPaper.SelectedItem)["Object"]).Width.dots, ((TORVIRIA.Modules.Printing.Internal.Page.DINPage)((DataRowView)cBPaper.SelectedItem)["Object"]).Height.dots);    
            
            res.Width = pTicket.PageMediaSize.Width.Value;
            res.Height = pTicket.PageMediaSize.Height.Value;

            // Landscape swaps the two sides: a paper of w by h dots gives a size of h by w, while
            // portrait keeps w by h.
            if (pTicket.PageOrientation == PageOrientation.Landscape) {
                res.Width = pTicket.PageMediaSize.Height.Value;
                res.Height = pTicket.PageMediaSize.Width.Value;
            }
            if (pTicket.PageOrientation == PageOrientation.Portrait) {
                res.Width = pTicket.PageMediaSize.Width.Value;
                res.Height = pTicket.PageMediaSize.Height.Value;
            }

            return res;
        }

        /// <summary>
        /// Before printing, strips the job name to a plain identifier; with no name given, the
        /// entry assembly's full name is used.
        /// </summary>
        public void DoPrint(string _JobName = null) {
            
            if (_JobName == null) {
                _JobName = Assembly.GetEntryAssembly().FullName;
            }
            // Spaces become underscores, and then only ASCII letters, digits and underscores are
            // kept; for example, "My Report 1.0" becomes "My_Report_10".
            _JobName = _JobName.Replace(" ", "_");
            string _label = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890_";
            string safeName = string.Empty;
            foreach (char ch in _JobName) {
                if (_label.Contains(ch)) {
                    safeName += ch;
                }
            }
            if (safeName == string.Empty) {
                _JobName = "TORVIRIA.Lib";
            }

        // Builds the ticket from the queue's default ticket, adding the orientation, the duplex
        // choice, the media size taken from the paper row's PageMediaSizeName column, and the
        // stapling choice; DuplexCB and StaplingCB must have selections at this point.
        XpsDocumentWriter xdw = PrintQueue.CreateXpsDocumentWriter(this.printQueue);
        PrintTicket pTicket = this.printQueue.DefaultPrintTicket;
        pTicket.PageOrientation = IsLandscape ? PageOrientation.Landscape : PageOrientation.Portrait;
        pTicket.Duplexing = (Duplexing)((ComboBoxItem)this.DuplexCB.SelectedItem).DataContext;
        pTicket.PageMediaSize = new PageMediaSize((PageMediaSizeName)((DataRowView)cBPaper.SelectedItem)["PageMediaSizeName"]);
        pTicket.Stapling = (Stapling)((ComboBoxItem)this.StaplingCB.SelectedItem).DataContext;

        // FD is the document from the last RenderPages, so a render must have happened before
        // DoPrint is called.
        FD.Name = safeName;
            

            // Sends the whole document to the queue with the ticket built above.
            xdw.Write(FD, pTicket);

            
            
        }

        #region Random

        /// <summary>
        /// Erhöht einen Wert in der Vorschau um 0.1
        /// </summary>
        private void InCrease(TypeSecureTextBox marginLeft) {
            // Steps the box up by 0.1 and writes the result back with the current culture's
            // ToString.
            marginLeft.Text = (marginLeft.GetValue() + 0.1).ToString();
        }

        /// <summary>
        /// Erniedrigt einen Wert in der Vorschau um 0.1
        /// </summary>
        private void DeCrease(TypeSecureTextBox marginLeft) {
            // Clamps at zero: a value of 0.05 gives -0.05, which is not above zero, so the box is
            // set to "0".
            marginLeft.Text = marginLeft.GetValue() - 0.1 > 0 ? (marginLeft.GetValue() - 0.1).ToString() : 0.ToString();
        }


        #endregion

        /// <summary>
        /// DataProperty DataTable für Vorschau
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("DataTable"                       , typeof(DataTable), typeof(PrintControl));

        public delegate void FocusMeEventHandler();

        /// <summary>
        /// Raised by OnFocusMeNow after every RenderTable.
        /// </summary>
        public event FocusMeEventHandler FocusMeNow;

        public FontFamily FM = new FontFamily("Tahoma");

        /// <summary>
        /// Die Window-speicherung der Print-Settings 
        /// </summary>
        private WindowPosition Settings;
        /// <summary>
        /// The descriptors are kept as fields; they attach the change handlers to specific
        /// instances in Loaded.
        /// </summary>
        private DependencyPropertyDescriptor DataPropertyDescriptor;
        private DependencyPropertyDescriptor dpdCBSelectedItem;
        private DependencyPropertyDescriptor dpdTSTextChanged;
        #region Constructor
        
        public PrintControl() {
            this.InitializeComponent();
            // Setup is hooked to Loaded only outside the designer, so the designer never queries
            // printers or stored settings.
            if (!DesignerProperties.GetIsInDesignMode(this)) {
                this.Loaded+=new RoutedEventHandler(PrintControl_Loaded);
            }
        }
        
        private void PrintControl_Loaded(object sender, RoutedEventArgs e) {
            // Unsubscribes first, because Loaded can fire again when the control is re-added to a
            // visual tree, and the setup must run only once.
            this.Loaded -= PrintControl_Loaded;
            Window window = Window.GetWindow(this);
            // Requires a host window, since its Closing and SizeChanged events are subscribed
            // right away.
            window.Closing += new CancelEventHandler(window_Closing);
            window.SizeChanged += new SizeChangedEventHandler(window_SizeChanged);

            this.PaperSizes = TORVIRIA.Modules.Printing.Internal.Page.GetDINPapers();

            this.UpdatePrinters();

            // The paper combo is bound to the table's default view, which SelectedPaper relies on
            // for matching indexes.
            this.cBPaper.DataContext = this.PaperSizes.DefaultView;
            this.Settings = WindowPositionStorage.Current[Window.GetWindow(this)];

            // Rows.Find needs a primary key on the paper table; the default paper index is the row
            // whose key is "A4".
            int cBPaperId = this.Settings.GetWindowProperty<Int32>("PrintPaperId", this.PaperSizes.Rows.IndexOf(this.PaperSizes.Rows.Find("A4")));
            int cBDuplexId = this.Settings.GetWindowProperty<Int32>("PrintDuplexId", 0);
            int cBFachId = this.Settings.GetWindowProperty<Int32>("PrintFachId", 0);
            int cBOrientationId = this.Settings.GetWindowProperty<Int32>("PrintOrientationId", 0);

            // Each margin defaults to 2, in the same centimetre unit that the margin boxes hold.
            double marginLeft = this.Settings.GetWindowProperty<double>("PrintMarginLeft", Convert.ToDouble(2));
            double marginRight = this.Settings.GetWindowProperty<double>("PrintMarginRight", Convert.ToDouble(2));
            double marginTop = this.Settings.GetWindowProperty<double>("PrintMarginTop", Convert.ToDouble(2));
            double marginBottom = this.Settings.GetWindowProperty<double>("PrintMarginBottom", Convert.ToDouble(2));

            // The default name is the FullName of the current queue, which UpdatePrinters has just
            // set to the system default.
            String printerName = this.Settings.GetWindowProperty<String>("PrintPrinterName", printQueue.FullName);

            // Matches the stored name against the item's Content, which UpdatePrinters sets to
            // FullName; if the saved printer is gone, the default selection stays.
            foreach (ComboBoxItem piItem in this.PrinterCB.Items) {
                if ((String)piItem.Content == printerName) {
                    this.PrinterCB.SelectedItem = piItem;
                    break;
                }
            }

            // Only the upper bound is checked: with three duplex entries, a saved 5 falls back to
            // 0, while a saved -1 is applied as it is and leaves nothing selected.
            this.cBPaper.SelectedIndex = this.cBPaper.Items.Count > cBPaperId ? cBPaperId : this.PaperSizes.Rows.IndexOf(this.PaperSizes.Rows.Find("A4"));
            this.DuplexCB.SelectedIndex = this.DuplexCB.Items.Count > cBDuplexId ? cBDuplexId : 0;
            this.FachCB.SelectedIndex = this.FachCB.Items.Count > cBFachId ? cBFachId : 0;
            this.cBOrientation.SelectedIndex = this.cBOrientation.Items.Count > cBOrientationId ? cBOrientationId : 0;

            // The German culture formats the numbers with a decimal comma, for example 2.5 becomes
            // "2,5".
            CultureInfo ci = new CultureInfo("de-de");
            MarginLeft.Text = marginLeft.ToString(ci);
            MarginRight.Text = marginRight.ToString(ci);
            MarginTop.Text = marginTop.ToString(ci);
            MarginBottom.Text = marginBottom.ToString(ci);

            // Writes the margins back through the PageMargin setter, so the boxes end up holding
            // the current-culture ToString of each parsed value.
            this.PageMargin = new Thickness(this.MarginLeft.GetValue(), this.MarginTop.GetValue(), this.MarginRight.GetValue(), this.MarginBottom.GetValue());

            this.DataPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataProperty, typeof(PrintControl));
            this.DataPropertyDescriptor.AddValueChanged(this, new EventHandler(this.OnDataChanged));
            // Calls the handler once by hand, so a DataTable set before the control loaded is
            // rendered right away.
            this.OnDataChanged(this, new EventArgs());

            // The selection and text hooks are attached only after the saved values were restored
            // and the first render ran, so restoring them does not mark the fresh preview stale.
            this.dpdCBSelectedItem = DependencyPropertyDescriptor.FromProperty(Selector.SelectedItemProperty, typeof(ComboBox));
            this.dpdCBSelectedItem.AddValueChanged(this.cBPaper, this.OnValueChanged);
            this.dpdCBSelectedItem.AddValueChanged(this.cBOrientation, this.OnValueChanged);

            this.dpdTSTextChanged = DependencyPropertyDescriptor.FromProperty(TextBox.TextProperty, typeof(TypeSecureTextBox));
            this.dpdTSTextChanged.AddValueChanged(this.MarginBottom, this.OnValueChanged);
            this.dpdTSTextChanged.AddValueChanged(this.MarginLeft, this.OnValueChanged);
            this.dpdTSTextChanged.AddValueChanged(this.MarginRight, this.OnValueChanged);
            this.dpdTSTextChanged.AddValueChanged(this.MarginTop, this.OnValueChanged);
        }
        
        /// <summary>
        /// Stores each setting under the same key that Loaded reads, keeping the printer by name
        /// and the combos by index.
        /// </summary>
        void window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            Settings.SetWindowProperty("PrintPrinterName",     (this.PrinterCB.SelectedItem as ComboBoxItem).Content as String);
            Settings.SetWindowProperty("PrintPaperId",         this.cBPaper.SelectedIndex);
            Settings.SetWindowProperty("PrintDuplexId",        this.DuplexCB.SelectedIndex);
            Settings.SetWindowProperty("PrintFachId",          this.FachCB.SelectedIndex);
            Settings.SetWindowProperty("PrintOrientationId",   this.cBOrientation.SelectedIndex);
            Settings.SetWindowProperty("PrintMarginLeft",      this.MarginLeft.GetValue());
            Settings.SetWindowProperty("PrintMarginRight",     this.MarginRight.GetValue());
            Settings.SetWindowProperty("PrintMarginTop",       this.MarginTop.GetValue());
            Settings.SetWindowProperty("PrintMarginBottom",    this.MarginBottom.GetValue());
        }

        void window_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Refits the preview to the new width whenever the window is resized.
            this.SizeDocument();
        }
        
        #endregion

        /// <summary>
        /// Each printer item keeps its PrintQueue in DataContext, and the printQueue property reads
        /// it from there.
        /// </summary>
        private void UpdatePrinters() {
            this.PrinterCB.Items.Clear();
            
            foreach (PrintQueue piPrinter in TORVIRIA.IO.Print.Queues) {
                this.PrinterCB.Items.Add(new ComboBoxItem() { Content = piPrinter.FullName, ToolTip = piPrinter.Comment + "\r\n" + piPrinter.Description, DataContext = piPrinter });
            }
            
            // Selects the default queue through the printQueue setter, which matches on FullName.
            this.printQueue = TORVIRIA.IO.Print.Queues.Default;

            // The duplex entries are appended without clearing the list first, so this method is
            // meant to run once per control; Loaded unhooks itself after one call.
            this.DuplexCB.Items.Add(new ComboBoxItem() { Content = "Einseitig (simplex)"                 , DataContext = Duplexing.OneSided });
            this.DuplexCB.Items.Add(new ComboBoxItem() { Content = "Doppelseitig Binding lang (duplex)"  , DataContext = Duplexing.TwoSidedLongEdge  });
            this.DuplexCB.Items.Add(new ComboBoxItem() { Content = "Doppelseitig Binding kurz (duplex)"  , DataContext = Duplexing.TwoSidedShortEdge });
        }

        private void OnValueChanged(object sender, EventArgs e) {
            // Marks the preview stale, which enables the preview command through its CanExecute
            // handler.
            IsRenderingCommited = false;
        }

        private void PrintPreviewCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Preview is offered only while the shown document is out of date.
            e.CanExecute = !IsRenderingCommited;
        }

        /// <summary>
        /// Feuert das FocusMe-Event
        /// </summary>
        public void OnFocusMeNow() {
            if (FocusMeNow != null) {
                FocusMeNow();
            }
        }

        private void PrintPreviewCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            // OnDataChanged also calls this handler, passing null for the unused event arguments.
            this.RenderTable();
        }
        private void PrintCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Print is enabled whenever a DataTable is set, whether or not the preview is current,
            // because the Executed handler renders first if needed.
            e.CanExecute = DataTable != null ? true : false;
        }
        private void PrintCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (!IsRenderingCommited) {
                this.RenderTable();
            }
            this.DoPrint(null);
        }

        private void listStapling() {
            // Rebuilds the stapling list from scratch with "Keine" first and selected, so
            // StaplingCB has a selection even when no printer exists.
            this.StaplingCB.Items.Clear();
            
            this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Keine", DataContext = Stapling.None });
            this.StaplingCB.SelectedIndex = 0;
            if (this.PrinterCB.Items.Count < 1) {
                return;
            }
            
            // Adds only the stapling modes that the selected printer's capabilities report, one
            // item for each supported mode.
            PrintCapabilities pCaps = ((PrintQueue)((ComboBoxItem)this.PrinterCB.SelectedItem).DataContext).GetPrintCapabilities();

            #region Stapling

            if (pCaps.StaplingCapability.Contains(Stapling.SaddleStitch)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Rückenheftung", DataContext = Stapling.SaddleStitch });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleTopLeft)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Oben links", DataContext = Stapling.StapleTopLeft });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleTopRight)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Oben rechts", DataContext = Stapling.StapleTopRight });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleBottomLeft)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Unten links", DataContext = Stapling.StapleBottomLeft });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleBottomRight)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Unten rechts", DataContext = Stapling.StapleBottomRight });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleDualLeft)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Links (Zwei Klammern)", DataContext = Stapling.StapleDualLeft });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleDualRight)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Rechts (Zwei Klammern)", DataContext = Stapling.StapleDualRight });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleDualTop)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Oben (Zwei Klammern)", DataContext = Stapling.StapleDualTop });
            }
            if (pCaps.StaplingCapability.Contains(Stapling.StapleDualBottom)) {
                this.StaplingCB.Items.Add(new ComboBoxItem() { Content = "Unten (Zwei Klammern)", DataContext = Stapling.StapleDualBottom });
            }
            #endregion
        }

        private void PrinterCB_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Each printer change rebuilds the stapling list, which resets the choice to "Keine".
            this.listStapling();
        }

        /// <summary>
        /// Independent of any control instance, it asks the local print server for its queues and
        /// returns true if there is at least one; the server and the collection are disposed by the
        /// using blocks.
        /// </summary>
        public static bool HasPrinters() {
            using (LocalPrintServer locServer = new LocalPrintServer())
            using (PrintQueueCollection locPrintQueues = locServer.GetPrintQueues()) {
                if (locPrintQueues == null || locPrintQueues.Count() < 1) {
                    return false;
                } else {
                    return true;
                }
            }

        }

        /// <summary>
        /// Setting this calls OnDataChanged through the descriptor hooked in Loaded, so a new table
        /// re-renders the preview once the control has loaded.
        /// </summary>
        public DataTable DataTable {
            get { return (DataTable)this.GetValue(DataProperty); }
            set { this.SetValue(DataProperty, value); }
        }

        private TableColumnDefinitions tableColumnDefinitions = new TableColumnDefinitions();
        /// <summary>
        /// Only the reference is read-only; callers change the contents of this per-instance
        /// collection.
        /// </summary>
        public TableColumnDefinitions TableColumnDefinitions {
            get { return this.tableColumnDefinitions; }
        }

        private void OnDataChanged(object sender, EventArgs e) {
            // A null table leaves the current preview unchanged.
            if (DataTable != null) {
                PrintPreviewCommandBinding_Executed(sender, null);
            }
        }

        public void RenderTable() {
            // The order matters: old contents are cleared, TableConverter gets this control and
            // the table, and RenderPages then lays out whatever pageContents holds afterwards,
            // before the viewer is refit.
            this.ClearPages();
            new TableConverter(this, DataTable).createTable();
            this.RenderPages();
            this.OnFocusMeNow();
            this.SizeDocument();
        }
        /// <summary>
        /// Sizes the Document according to the current size
        /// </summary>
        public void SizeDocument() {
            this.PreviewViewer.FitToWidth();
        }

        
        /// <summary>
        /// Each plus and minus button pair steps one margin by 0.1; the text change then marks the
        /// preview stale through the text hooks from Loaded.
        /// </summary>
        private void MLPlus_Click(object sender, RoutedEventArgs e) {
            this.InCrease(this.MarginLeft);
        }

        private void MLMinus_Click(object sender, RoutedEventArgs e) {
            this.DeCrease(this.MarginLeft);
        }

        private void MRPlus_Click(object sender, RoutedEventArgs e) {
            this.InCrease(this.MarginRight);
        }

        private void MRMinus_Click(object sender, RoutedEventArgs e) {
            this.DeCrease(this.MarginRight);
        }

        private void MTPlus_Click(object sender, RoutedEventArgs e) {
            this.InCrease(this.MarginTop);
        }

        private void MTMinus_Click(object sender, RoutedEventArgs e) {
            this.DeCrease(this.MarginTop);
        }

        private void MBPlus_Click(object sender, RoutedEventArgs e) {
            this.InCrease(this.MarginBottom);
        }

        private void MBMinus_Click(object sender, RoutedEventArgs e) {
            this.DeCrease(this.MarginBottom);
        }
    }
}
