/*
 * Offers a combo box of named colours plus one custom entry, kept in sync with two two-way
 * bindable properties, SelectedColor and SelectedColorString. The named list is built once by
 * reflection over the Media Colors properties. A SelectedColor change writes its converted string
 * to SelectedColorString. The string listener then selects the matching named colour, or adds or
 * replaces the single "Benutzerdefiniert" entry. Picking an item writes SelectedColor back.
 * Listeners are attached on Loaded and removed on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;

namespace TORVIRIA.GUI.WPF.Controls
{
    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        /// <summary>
        /// Defaults to AliceBlue and binds two-way unless a binding says otherwise.
        /// </summary>
        public static DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(System.Windows.Media.Colors.AliceBlue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty SelectedColorStringProperty =
            DependencyProperty.Register("SelectedColorString", typeof(string), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Holds the named colours plus at most one custom entry, which is the combo box's source.
        /// </summary>
        private readonly ObservableCollection<ColorPickerInfo> DisplayedColors
             = new ObservableCollection<ColorPickerInfo>();


        private DependencyPropertyDescriptor SelectedColorDependencyPropertyDescriptor;
        private DependencyPropertyDescriptor SelectedColorStringDependencyPropertyDescriptor;
        /// <summary>
        /// Remembers the current custom entry so that it can be removed before a new one is added,
        /// keeping at most one.
        /// </summary>
        private ColorPickerInfo CustomColor;
        ColorConverter colorConverter = new System.Windows.Media.ColorConverter();

        /// <summary>
        /// Built once when the type is first used and shared by every instance.
        /// </summary>
        public static List<ColorPickerInfo> DefaultColors = BuildList();

        public ColorPicker()
        {
            InitializeComponent();

            Loaded += ColorPicker_Loaded;
            Unloaded += ColorPicker_Unloaded;
        }

        public Color SelectedColor
        {
            get
            {
                return (Color)GetValue(SelectedColorProperty);
            }
            set
            {
                SetValue(SelectedColorProperty, value);
            }
        }


        public string SelectedColorString
        {
            get
            {
                return (string)GetValue(SelectedColorStringProperty);
            }
            set
            {
                SetValue(SelectedColorStringProperty, value);
            }
        }

        /// <summary>
        /// Fills the list when it is empty or holds a single item, such as a lone custom entry
        /// added before the defaults.
        /// </summary>
        private void AddDefaultColorsToDisplayedIfRequired()
        {
            if (DisplayedColors.Count <= 1)
            {
                foreach (var colorInfo in DefaultColors)
                {
                    DisplayedColors.Add(colorInfo);
                }
            }
        }

        /// <summary>
        /// Searches the named colours by value, and the first match in list order wins. Colours
        /// with equal values, such as Aqua and Cyan, therefore resolve to whichever comes first. An
        /// unmatched colour becomes the custom entry.
        /// </summary>
        private void SetColorString(string value)
        {
            Color setClr = Colors.ConvertColorHtmlString(value);   

            ColorPickerInfo newSelection = null;

            foreach (var colorInfo in DefaultColors)
            {
                if (colorInfo.Color.Equals(setClr))
                {
                    newSelection = colorInfo;
                    break;
                }
            }

            if (newSelection == null)
            {
                AddDefaultColorsToDisplayedIfRequired();


                if (CustomColor != null)
                {
                    DisplayedColors.Remove(CustomColor);
                }

                newSelection = new ColorPickerInfo()
                {
                    Color = setClr,
                    Name = "Benutzerdefiniert"
                };


                cbColor.ItemsSource = DisplayedColors;
                DisplayedColors.Add(newSelection);

                CustomColor = newSelection;
            }

            // Setting the item raises SelectionChanged, which writes SelectedColor. The color
            // equals the current value, so the property does not change again and the round trip
            // ends here.
            cbColor.SelectedItem = newSelection;
        }

        /// <summary>
        /// Each public property name of Colors is converted back to its Color by name through
        /// ColorConverter.
        /// </summary>
        private static List<ColorPickerInfo> BuildList()
        {
            List<ColorPickerInfo> cInfos = new List<ColorPickerInfo>();

            PropertyInfo[] props = typeof(System.Windows.Media.Colors).GetProperties();

            foreach (var propertyInfo in props)
            {
                cInfos.Add(new ColorPickerInfo()
                {
                    Name = propertyInfo.Name,
                    Color = (Color)ColorConverter.ConvertFromString(propertyInfo.Name)
                });
            }

            return cInfos;
        }

        /// <summary>
        /// Change listeners are attached only on Loaded, so values set before Loaded take effect
        /// through the forced call below; the list is filled first, so that call can select in it.
        /// </summary>
        private void ColorPicker_Loaded(object sender, RoutedEventArgs e)
        {
            cbColor.DataContext = DisplayedColors;
            AddDefaultColorsToDisplayedIfRequired();

            SelectedColorDependencyPropertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(SelectedColorProperty, typeof(ColorPicker));
            SelectedColorDependencyPropertyDescriptor.AddValueChanged(this, SelectedColorPropertyChanged);


            SelectedColorStringDependencyPropertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(SelectedColorStringProperty, typeof(ColorPicker));
            SelectedColorStringDependencyPropertyDescriptor.AddValueChanged(this, SelectedColorStringPropertyChanged);

            //force this now; without a string the selection follows SelectedColor
            if (SelectedColorString == null)
                SelectedColorPropertyChanged(sender, e);
            else
                SelectedColorStringPropertyChanged(sender, e);
        }

        /// <summary>
        /// Loaded attaches the listeners again, so they are removed here.
        /// </summary>
        private void ColorPicker_Unloaded(object sender, RoutedEventArgs e)
        {
            SelectedColorDependencyPropertyDescriptor.RemoveValueChanged(this, SelectedColorPropertyChanged);
            SelectedColorStringDependencyPropertyDescriptor.RemoveValueChanged(this, SelectedColorStringPropertyChanged);
        }

        /// <summary>
        /// Turns the Color into its string form (an #AARRGGBB hex value), whose change listener
        /// then selects the matching item.
        /// </summary>
        private void SelectedColorPropertyChanged(object sender, EventArgs e)
        {
            SelectedColorString = colorConverter.ConvertToString(SelectedColor);
        }

        private void SelectedColorStringPropertyChanged(object sender, EventArgs e)
        {
            SetColorString(SelectedColorString);
        }

        /// <summary>
        /// A colour picked in the box becomes SelectedColor; a cleared selection changes nothing.
        /// </summary>
        private void cbColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbColor.SelectedItem is ColorPickerInfo)
                SelectedColor = ((ColorPickerInfo)cbColor.SelectedItem).Color;
        }

        /// <summary>
        /// Uses the Windows Forms colour dialog. Cancel, Abort and No leave everything unchanged.
        /// The chosen colour replaces the custom entry, and selecting it makes SelectionChanged set
        /// SelectedColor.
        /// </summary>
        private void btnCustom_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cDialog = new System.Windows.Forms.ColorDialog();
            cDialog.SolidColorOnly = false;
            cDialog.AllowFullOpen = true;

            var result = cDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.Cancel ||
                result == System.Windows.Forms.DialogResult.Abort ||
                result == System.Windows.Forms.DialogResult.No)
                return;

            if (CustomColor != null)
            {
                DisplayedColors.Remove(CustomColor);
            }

            CustomColor = new ColorPickerInfo()
            {
                Color = Color.FromArgb(cDialog.Color.A, cDialog.Color.R, cDialog.Color.G, cDialog.Color.B),
                Name = "Benutzerdefiniert"
            };

            DisplayedColors.Add(CustomColor);
            cbColor.SelectedItem = CustomColor;
        }
    }

    /// <summary>
    /// Pairs a display name with its colour as one combo box item.
    /// </summary>
    public class ColorPickerInfo
    {
        private string name;
        private Color color;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
    }
}
