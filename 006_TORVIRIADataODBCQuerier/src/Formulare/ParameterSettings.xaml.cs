/*
 * Runs a dialog that edits one data parameter: a type chosen from a combo box, a placeholder name,
 * a caption and a default value. The constructor fills the type list before an optional template
 * is written into the fields, and the Parameter getter rebuilds a DataParameter from the fields on
 * each read. The OK button stays disabled until OKValidEnabled passes, and it is rechecked when
 * the placeholder text or the type selection changes.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls;
using TORVIRIA.Modules.WindowPositioning;

#endregion

namespace TORVIRIA.Data.ODBC.Querier.Formulare
{
    public partial class ParameterSettings
    {
        #region Fields

        /// <summary>
        /// Holds the DataParameter built by the latest read of Parameter; the setter does not write
        /// it.
        /// </summary>
        private DataParameter _Parameter;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// When a template is given, its values are copied into the fields; without one the dialog
        /// opens empty with OK disabled.
        /// </summary>
        public ParameterSettings(DataParameter Vorlage = null)
        {
            InitializeComponent();
            WindowPositioning.ApplyFor(this);
            // Initialize runs first, so the type captions are already in the list when the
            // Parameter setter writes a caption into DataTyp.Text.
            Initialize();
            if (Vorlage != null)
            {
                Parameter = Vorlage;
            }
        }

        #endregion Constructors

        #region Properties

        public virtual DataParameter Parameter
        {
            get
            {
                // The getter builds a new DataParameter from the form on every read. An unknown
                // type shows an error, but the parameter is still returned with type Unknown.
                var x = DataParameter.CaptionToDataType(DataTyp.Text);
                if (x == DataParameter.DataTypes.Unknown)
                {
                    MessageBox.Show(
                        "DataType nicht gefunden." + "\r\n" + " PrameterSetting.Parameter", "Fehler",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                _Parameter = new DataParameter(x, PlaceholderName.Text, Value.Text, Caption.Text);
                return _Parameter;
            }
            set
            {
                // The type is turned back into its caption, the same text the combo box items
                // show.
                DataTyp.Text = DataParameter.DataTypeToCaption(value.Type);
                PlaceholderName.Text = value.PlaceHolder;
                Caption.Text = value.Caption;
                Value.Text = value.DefaultValue;
            }
        }

        #endregion Properties

        #region Methods

        private void Initialize()
        {
            SourceInitialized += ParameterSettings_SourceInitialized;
            // Every data type except Unknown is offered, so the user cannot pick an unknown
            // type.
            foreach (
                DataParameter.DataTypes dt in Enum.GetValues(typeof (DataParameter.DataTypes)))
            {
                if (dt != DataParameter.DataTypes.Unknown)
                {
                    DataTyp.Items.Add(new ComboBoxItem()
                                          {
                                              Content = DataParameter.DataTypeToCaption(dt)
                                          });
                }
            }
            // Sets the OK button's first state; with empty fields this disables it.
            Validate();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a modal dialog, and the caller then reads Parameter.
            DialogResult = true;
        }

        private void PlaceholderName_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        private void ParameterSettings_SourceInitialized(object sender, EventArgs e)
        {
            // Puts the cursor in the placeholder field once the window's source is created.
            PlaceholderName.Focus();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void DataTyp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Validate();
        }

        private void Validate()
        {
            OK.IsEnabled = OKValidEnabled();
        }

        /// <summary>
        /// All three checks must pass: a placeholder "abc" (3 characters), a caption "Kunde" (5)
        /// and any selected type give true, while a placeholder "ab" gives false.
        /// </summary>
        private bool OKValidEnabled()
        {
            var All = true;
            if (PlaceholderName.Text.Length < 3)
            {
                All = false;
            }
            if (Caption.Text.Length < 5)
            {
                All = false;
            }
            if (DataTyp.SelectedIndex == -1)
            {
                All = false;
            }
            return All;
        }

        #endregion Methods
    }
}
