/*
 * Converts a DataElement tree to and from nested DataElement XML elements. ToXml writes caption,
 * tree flag and driver as attributes, connection and query as child elements, then one Parameter
 * element per parameter and the child elements recursively. FromXml reads the same shape back in
 * the same order and builds the tree through the element's AddParameter and AddItem. Both
 * directions work on whole files through XDocument.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls;
using Connectoren = TORVIRIA.Library.Data.Connectors.Connectoren;

namespace TORVIRIA.GUI.WPF.Controls.Querier.Internal.Helper
{
    /// <summary>
    /// Schreibt und liest einen Baum von DataElements als XML-Datei (*.xml.jbq-Sammlungen und
    /// *.jbqd-Einzelabfragen, deren Wurzel die eine Abfrage enthält).
    /// </summary>
    public static class DateElementToXMLConverter
    {
        /// <summary>
        /// Root is taken by ref but neither reassigned nor changed here; Save overwrites the target
        /// file.
        /// </summary>
        public static void SavetoXML(ref DataElement Root, string FileName)
        {
            new XDocument(ToXml(Root)).Save(FileName);
        }

        /// <summary>
        /// The tree of the file with every parent set; null when the file is missing or holds no
        /// such tree.
        /// </summary>
        public static DataElement XmlFiletoDateElement(string FileName)
        {
            // A missing file gives null instead of an exception, the same result as an unusable
            // file.
            if (!System.IO.File.Exists(FileName))
                return null;
            // XmlException covers malformed XML, FormatException a non-boolean IsTreeElement, and
            // ArgumentException an unknown Driver or Type name; a missing IsTreeElement or Driver
            // attribute throws ArgumentNullException, which is an ArgumentException, so it also
            // yields null. Other failures, such as I/O errors, propagate.
            try
            {
                XElement Root = XDocument.Load(FileName).Root;
                // Only a root named DataElement is accepted; any other root gives null.
                return Root.Name == "DataElement" ? FromXml(Root) : null;
            }
            catch (Exception ex) when (ex is XmlException || ex is ArgumentException || ex is FormatException)
            {
                return null;
            }
        }

        private static XElement ToXml(DataElement Element)
        {
            // Null strings are written as empty, so after a round trip a null Caption, Connection
            // or Query reads back as "". Enums are written by name, which FromXml parses back.
            return new XElement("DataElement",
                new XAttribute("Caption", Element.Caption ?? string.Empty),
                new XAttribute("IsTreeElement", Element.IsTreeElement),
                new XAttribute("Driver", Element.Driver),
                new XElement("Connection", Element.Connection ?? string.Empty),
                new XElement("Query", Element.Query ?? string.Empty),
                Element.Parameters.Select(Parameter => new XElement("Parameter",
                    new XAttribute("Type", Parameter.Type),
                    new XAttribute("Name", Parameter.PlaceHolder ?? string.Empty),
                    new XAttribute("Value", Parameter.DefaultValue ?? string.Empty),
                    new XAttribute("Caption", Parameter.Caption ?? string.Empty))),
                Element.Children.Select(ToXml));
        }

        private static DataElement FromXml(XElement Xml)
        {
            DataElement Element = new DataElement()
            {
                Caption = (string)Xml.Attribute("Caption"),
                IsTreeElement = (bool)Xml.Attribute("IsTreeElement"),
                Driver = (Connectoren)Enum.Parse(typeof(Connectoren), (string)Xml.Attribute("Driver")),
                Connection = (string)Xml.Element("Connection"),
                Query = (string)Xml.Element("Query")
            };
            // Parameters are added before the children, keeping their file order; each receives
            // the element under construction by ref.
            foreach (XElement Parameter in Xml.Elements("Parameter"))
                Element.AddParameter(new DataParameter((DataParameter.DataTypes)Enum.Parse(typeof(DataParameter.DataTypes), (string)Parameter.Attribute("Type")),
                    (string)Parameter.Attribute("Name"), (string)Parameter.Attribute("Value"), (string)Parameter.Attribute("Caption"), ref Element));
            foreach (XElement Child in Xml.Elements("DataElement"))
                Element.AddItem(FromXml(Child));
            return Element;
        }
    }
}
