using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORVIRIA.GUI.WPF.Controls
{
    /// <summary>
    /// TextBox, die nur Eingaben ihres Typs annimmt (Text, ganze Zahl oder Dezimalzahl).
    /// </summary>
    public class TypeSecureTextBox : TextBox
    {
        private TypeCode Type;

        /// <summary>
        /// Takes decimal numbers, as the print margins need.
        /// </summary>
        public TypeSecureTextBox()
            : this(TypeCode.Double)
        {
        }

        public TypeSecureTextBox(TypeCode _Type)
        {
            Type = _Type;
            DataObject.AddPastingHandler(this, OnPasting);
        }

        /// <summary>
        /// The number entered, read with the current culture; 0 when the box is empty.
        /// </summary>
        public double GetValue()
        {
            double Value;
            return double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out Value) ? Value : 0;
        }

        /// <summary>
        /// The text entered.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !IsValid(ProposedText(e.Text));
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// The space bar raises no PreviewTextInput in a TextBox, so its space is checked here.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = !IsValid(ProposedText(" "));
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string Pasted = e.DataObject.GetData(typeof(string)) as string;
            if (Pasted == null || !IsValid(ProposedText(Pasted)))
                e.CancelCommand();
        }

        private string ProposedText(string Input)
        {
            return Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, Input);
        }

        /// <summary>
        /// A lone minus sign is allowed as the start of a negative number.
        /// </summary>
        private bool IsValid(string Proposed)
        {
            int IntValue;
            double DoubleValue;
            if (Type != TypeCode.Int32 && Type != TypeCode.Double)
                return true;
            if (Proposed == CultureInfo.CurrentCulture.NumberFormat.NegativeSign)
                return true;
            if (Type == TypeCode.Int32)
                return int.TryParse(Proposed, NumberStyles.AllowLeadingSign, CultureInfo.CurrentCulture, out IntValue);
            return double.TryParse(Proposed, NumberStyles.Float, CultureInfo.CurrentCulture, out DoubleValue);
        }
    }
}
