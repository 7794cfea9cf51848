using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Connectoren = TORVIRIA.Library.Data.Connectors.Connectoren;

namespace TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls
{
    /// <summary>
    /// Ein Ordner oder eine Abfrage der Abfragesammlung, als Kachel im Navigator angezeigt.
    /// </summary>
    public class DataElement : Button
    {
        private string _caption;
        /// <summary>
        /// Also the text of the tile.
        /// </summary>
        public virtual string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                this.Content = value;
            }
        }

        private bool _isTreeElement;
        /// <summary>
        /// True for a folder, whose tile is shown in bold; false for a query.
        /// </summary>
        public virtual bool IsTreeElement
        {
            get { return _isTreeElement; }
            set
            {
                _isTreeElement = value;
                this.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        public virtual Connectoren Driver { get; set; }
        public virtual string Connection { get; set; }
        public virtual string Query { get; set; }
        public virtual DataElement ParentElement { get; set; }
        public List<DataParameter> Parameters { get; } = new List<DataParameter>();
        public List<DataElement> Children { get; } = new List<DataElement>();

        public DataElement()
            : base()
        {
            this.Width = 150;
            this.MinHeight = 40;
            this.Margin = new Thickness(9);
            this.Driver = Connectoren.ODBC;
        }

        /// <summary>
        /// A new folder below Parent; Parent.AddItem puts it into the folder.
        /// </summary>
        public DataElement(DataElement Parent)
            : this()
        {
            this.ParentElement = Parent;
            this.IsTreeElement = true;
        }

        public void AddItem(DataElement Child)
        {
            Child.ParentElement = this;
            this.Children.Add(Child);
        }

        public void AddParameter(DataParameter Parameter)
        {
            this.Parameters.Add(Parameter);
        }

        /// <summary>
        /// A deep copy: the children and parameters are copied too; the copy has no parent until it
        /// is added somewhere.
        /// </summary>
        public DataElement Copy()
        {
            DataElement Result = new DataElement() { Caption = Caption, IsTreeElement = IsTreeElement, Driver = Driver, Connection = Connection, Query = Query };
            foreach (DataParameter Parameter in Parameters)
                Result.AddParameter(Parameter.Copy());
            foreach (DataElement Child in Children)
                Result.AddItem(Child.Copy());
            return Result;
        }

        public void SortChildren()
        {
            this.Children.Sort((a, b) => string.Compare(a.Caption, b.Caption, StringComparison.CurrentCulture));
        }

        /// <summary>
        /// The query with each parameter's placeholder replaced by the value entered, or by the
        /// parameter's stored value where nothing was entered.
        /// </summary>
        public string getValueFilledQuery()
        {
            string Result = this.Query ?? string.Empty;
            foreach (DataParameter Parameter in Parameters)
            {
                string Value = Parameter.Value.Length > 0 ? Parameter.Value : Parameter.DefaultValue;
                Result = Result.Replace(Parameter.PlaceHolderString, Value ?? string.Empty);
            }
            return Result;
        }
    }
}
