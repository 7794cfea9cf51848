/*
 * Thin wrappers around XmlSerializer: one serializes any object to an XML string and optionally to
 * a file, the others deserialize from a file or a string into the generic parameter named Type.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace TORVIRIA.IO
{
    /// <summary>
    /// Several Helperfunctions.
    /// </summary>
    public class Xml
    {
        public static string SerializeObject(object Item, string FileName=null)
        {
            XmlSerializer TmpXml = new XmlSerializer(Item.GetType());
            var sw = new StringWriter();

            TmpXml.Serialize(sw, Item);
            // The file receives exactly the returned text, and an existing file is overwritten.
            if (FileName != null)
            {
                StreamWriter Writer = new StreamWriter(FileName);
                Writer.Write(sw.ToString());
                Writer.Close();
            }
            return sw.ToString();
        }

        public static Type SerializeFromFile<Type>(string FileName, Type DefaultValue)
        {
            try
            {
                XmlSerializer Deserializer = new XmlSerializer(typeof(Type));
                StreamReader Reader = new StreamReader(FileName);
                Type Output = (Type)Deserializer.Deserialize(Reader);
                Reader.Close();
                return Output;
            }
            catch
            {
                // Any failure, such as a missing file or XML that does not match the type, returns
                // the caller's fallback instead of throwing.
                return DefaultValue;
            }
        }

        public static Type SerializeFromFile<Type>(string FileName)
        {
            try
            {
                XmlSerializer Deserializer = new XmlSerializer(typeof(Type));
                StreamReader Reader = new StreamReader(FileName);
                Type Output = (Type)Deserializer.Deserialize(Reader);
                Reader.Close();
                return Output;
            }
            catch
            {
                // Same as above, but the fallback is default(Type), which is null for reference
                // types.
                return default(Type);
            }
            
        }

        public static Type SerializeFromString<Type>(string String)
        {
            // Unlike the file versions, this one lets parse errors reach the caller.
            XmlSerializer Deserializer = new XmlSerializer(typeof(Type));
            StringReader Reader = new StringReader(String);
            return (Type)Deserializer.Deserialize(Reader);
        }
    }
}
