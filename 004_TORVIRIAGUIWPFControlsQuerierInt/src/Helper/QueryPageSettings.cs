namespace TORVIRIA.GUI.WPF.Controls.Querier.Internal.Helper
{
    /// <summary>
    /// Grundeinstellungen des Abfragefensters; die Anwendung leitet ihre XML-Einstellungen davon ab.
    /// </summary>
    public class QueryPageSettings
    {
        /// <summary>
        /// Called by each change of a setting; the application's settings write themselves here.
        /// </summary>
        protected virtual void OnSettingsUpdated()
        {
        }

        private bool selectionExport;
        /// <summary>
        /// Query again before an export.
        /// </summary>
        public bool SelectionExport
        {
            get { return selectionExport; }
            set
            {
                if (selectionExport == value) return;
                selectionExport = value;
                OnSettingsUpdated();
            }
        }

        private bool openAfterSave;
        public bool OpenAfterSave
        {
            get { return openAfterSave; }
            set
            {
                if (openAfterSave == value) return;
                openAfterSave = value;
                OnSettingsUpdated();
            }
        }

        private bool openViaTemp;
        /// <summary>
        /// Open the export from a temporary file instead of saving it first.
        /// </summary>
        public bool OpenViaTemp
        {
            get { return openViaTemp; }
            set
            {
                if (openViaTemp == value) return;
                openViaTemp = value;
                OnSettingsUpdated();
            }
        }
    }
}
