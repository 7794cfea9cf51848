/*
 * Represents one typed query parameter as a button labelled with its name, and builds the input
 * row a user fills in for it. A caller constructs the parameter with a type, name, default value
 * and caption, then calls getUIElement to get a grid holding the caption and a type-specific input
 * control. That call stores the control in Ctrl, which Value and Focus read afterwards. Static
 * helpers translate between the DataTypes enum and the German captions shown to users, in both
 * directions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using TORVIRIA.GUI.WPF.Controls.Querier.Internal;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls;


#nullable disable


namespace TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls
{
    public class DataParameter : Button
    {
        /// <summary>
        /// Holds the input control built by the latest getUIElement call; until then it is null, so
        /// Value returns an empty string and Focus does nothing.
        /// </summary>
        private object Ctrl = null;
        public static DataTypes CaptionToDataType(string caption)
        {
            // Walks every enum value and returns the first whose caption equals the given text
            // exactly and case-sensitively, e.g. "Dezimalzahl" gives Double; text matching no
            // caption gives Unknown, as does "Unbekannt".
            foreach (int item in Enum.GetValues(typeof(DataTypes)))
                if (string.Equals(caption, DataTypeToCaption(item))) return (DataTypes)Enum.Parse(typeof(DataTypes), item.ToString());
            return DataTypes.Unknown;
        }

        /// <summary>
        /// Expects an enum member name such as "Integer"; Enum.Parse throws for a name that is not
        /// a member.
        /// </summary>
        public static string DataTypeToCaption(string name)
        {
            return DataTypeToCaption((DataTypes)Enum.Parse(typeof(DataTypes), name));
        }
        /// <summary>
        /// Enum.Parse accepts any numeric string, so a number outside the defined values reaches
        /// the default branch and yields "Unbekannt".
        /// </summary>
        public static string DataTypeToCaption(int value)
        {
            return DataTypeToCaption((DataTypes)Enum.Parse(typeof(DataTypes), value.ToString()));
        }
        public static string DataTypeToCaption(DataTypes dataType)
        {
            switch (dataType)
            {
                case DataTypes.String:
                    return "Text";
                case DataTypes.Integer:
                    return "Ganze Zahl";
                case DataTypes.DateDE:
                    return "Datum TT.MM.JJJJ";
                case DataTypes.DateAS4006:
                    return "Datum JJMMTT";
                case DataTypes.DateAS4008:
                    return "Datum JJJJMMTT";
                case DataTypes.Double:
                    return "Dezimalzahl";
                default:
                    return "Unbekannt";
            }
        }

        /// <summary>
        /// Returns the value passed at construction, not what the user typed; Value reads the live
        /// input.
        /// </summary>
        public virtual string DefaultValue
        {
            get { return _value; }
        }
        public void Focus()
        {
            if (this.Ctrl is DateTimePicker) ((DateTimePicker)this.Ctrl).Focus();
            else if (this.Ctrl is TypeSecureTextBox) ((TypeSecureTextBox)this.Ctrl).Focus();
        }
        private string _caption = null;
        public virtual string Caption
        {
            get { return _caption; }
        }
        private DataTypes _type = DataTypes.String;
        public virtual DataTypes Type
        {
            get { return _type; }
        }
        public enum DataTypes
        {
            String,
            DateDE,
            DateAS4006,
            DateAS4008,
            Integer,
            Double,
            Unknown
        }
        public virtual string PlaceHolder
        {
            get { return _name; }
        }
        /// <summary>
        /// For a date picker this is its displayed text in the picker's format, for a text box that
        /// box's ToString result.
        /// </summary>
        public virtual string Value
        {
            get
            {
                if (Ctrl is DateTimePicker) return ((DateTimePicker)Ctrl).Text;
                if (Ctrl is TypeSecureTextBox) return ((TypeSecureTextBox)Ctrl).ToString();
                return "";
            }
        }
        public virtual string PlaceHolderString
        {
            // Wraps the name in fixed markers, e.g. the name Kunde gives "&Item#Kunde#Item&".
            get { return @"&Item#" + _name + "#Item&"; }
        }
        /// <summary>
        /// Erstellt einen einzelnen Datenparamneter mit dem angegebenen Typen
        /// </summary>
        /// <param name="Typ">Der Typ des Datenparameters</param>
        /// <param name="NName">Der Name des Datenparameters</param>
        /// <param name="Caption">Die Beschreibung des Datenparameters in der Datenerkennung</param>
        public DataParameter(DataTypes Typ, string NName, string Value, string Caption, ref DataElement Parent_)
            : base()
        {
            _type = Typ;
            _name = NName;
            _value = Value;
            _caption = Caption;
            // Keeps the owning element so UpperParent can return it.
            _parent = Parent_;
            this.Content = NName;
            // Leaves a 5-unit gap below each parameter button; the shorter constructor sets no
            // margin.
            this.Margin = new Thickness(0, 0, 0, 5);

        }
        /// <summary>
        /// Builds a parameter without an owning element, so UpperParent returns null.
        /// </summary>
        public DataParameter(DataTypes Typ, string NName, string Value, string Caption)
            : base()
        {
            _type = Typ;
            _name = NName;
            _value = Value;

            this.Content = NName;
            _caption = Caption;
        }
        public DataParameter Copy()
        {
            // The copy goes through the parent-less constructor, so it has no UpperParent, no
            // bottom margin and no input control until its own getUIElement call.
            return new DataParameter(_type, _name, _value, _caption);
        }
        public string _name;
        public string _value;
        private DataElement _parent;
        public virtual DataElement UpperParent
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// Each call builds a fresh row and replaces Ctrl, so Value and Focus follow the control
        /// from the most recent call.
        /// </summary>
        public UIElement getUIElement()
        {
            var g = new Grid();
            g.Margin = new Thickness(3);
            // Splits the row width 2:3 between caption and input, e.g. 200 of 500 units for the
            // caption.
            var cSeperator = new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) };
            var cTB = new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) };
            g.ColumnDefinitions.Add(cSeperator);
            g.ColumnDefinitions.Add(cTB);
            g.RowDefinitions.Add(new RowDefinition());
            var sep1 = new Rectangle();
            g.Children.Add(sep1);
            var tbsep1 = new TextBlock();
            tbsep1.VerticalAlignment = VerticalAlignment.Center;
            tbsep1.TextWrapping = TextWrapping.Wrap;
            tbsep1.Text = _caption;
            g.Children.Add(tbsep1);
            Grid.SetColumn(sep1, 0);
            Grid.SetRow(sep1, 0);
            // The rectangle spans both columns and is added first, so it lies behind the caption
            // and the input.
            Grid.SetColumnSpan(sep1, 2);
            Grid.SetColumn(tbsep1, 0);
            Grid.SetRow(tbsep1, 0);

            // Picks the input control by type; Unknown matches no case, so the row shows only the
            // caption and Ctrl keeps its earlier value.
            switch (_type)
            {
                case DataParameter.DataTypes.String:
                    // The TypeCode sets which kind of value the box holds: String here, Int32 for
                    // Integer and Double for Double.
                    var tb1 = new TypeSecureTextBox(TypeCode.String);
                    Ctrl = tb1;
                    tb1.Margin = new Thickness(3);
                    g.Children.Add(tb1);
                    Grid.SetColumn(tb1, 1);
                    Grid.SetRow(tb1, 0);
                    break;
                case DataParameter.DataTypes.Integer:
                    var tb3 = new TypeSecureTextBox(TypeCode.Int32);
                    Ctrl = tb3;
                    tb3.Margin = new Thickness(3);
                    g.Children.Add(tb3);
                    Grid.SetColumn(tb3, 1);
                    Grid.SetRow(tb3, 0);
                    break;
                case DataParameter.DataTypes.Double:
                    var tb4 = new TypeSecureTextBox(TypeCode.Double);
                    Ctrl = tb4;
                    tb4.Margin = new Thickness(3);
                    g.Children.Add(tb4);
                    Grid.SetColumn(tb4, 1);
                    Grid.SetRow(tb4, 0);
                    break;
                // Date types use a picker whose format string matches the caption, day.month.year
                // for DateDE and compact year-month-day for the other two.
                case DataParameter.DataTypes.DateDE:
                    DateTimePicker tbDate1 = new DateTimePicker("dd.MM.yyyy");
                    Ctrl = tbDate1;
                    tbDate1.Margin = new Thickness(3);
                    g.Children.Add(tbDate1);
                    Grid.SetColumn(tbDate1, 1);
                    Grid.SetRow(tbDate1, 0);
                    break;
                case DataParameter.DataTypes.DateAS4006:
                    DateTimePicker tbDate2 = new DateTimePicker("yyMMdd");
                    Ctrl = tbDate2;
                    tbDate2.Margin = new Thickness(3);
                    g.Children.Add(tbDate2);
                    Grid.SetColumn(tbDate2, 1);
                    Grid.SetRow(tbDate2, 0);
                    break;
                case DataParameter.DataTypes.DateAS4008:
                    DateTimePicker tbDate3 = new DateTimePicker("yyyyMMdd");
                    Ctrl = tbDate3;
                    tbDate3.Margin = new Thickness(3);
                    g.Children.Add(tbDate3);
                    Grid.SetColumn(tbDate3, 1);
                    Grid.SetRow(tbDate3, 0);
                    break;
            }
            return g;
        }
    }
}
