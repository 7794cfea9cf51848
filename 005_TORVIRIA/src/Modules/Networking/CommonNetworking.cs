/*
 * Provides the shared pieces the pipe and TCP classes build on: XML serialization of message
 * objects to and from strings or bytes, an event argument type through which a server handler can
 * hand back an answer, and StreamString, the framing layer both transports talk through. A message
 * travels as an XmlSerializer string that StreamString cuts into length-prefixed UTF-16 frames,
 * followed by a separator frame. The receiver joins frames until it sees the separator and parses
 * the text back. Parsing uses reader settings that prohibit DTDs and set no resolver. A SHA-1
 * helper returns the hash as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace TORVIRIA.Modules.Networking
{
    public class CommonNetworking
    {
        /// <summary>
        /// Null or empty input returns an empty string, not the hash of zero bytes. Other input is
        /// encoded with Encoding.Default, whatever that is on the running platform.
        /// BitConverter.ToString writes two hex digits per byte joined by dashes, which gives 59
        /// characters for the 20-byte SHA-1.
        /// </summary>
        public static string GetSHA1Hash(string TextToHash)
        {
            if (string.IsNullOrEmpty(TextToHash)) { return string.Empty; }
            return BitConverter.ToString(new SHA1CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(TextToHash)));
        }

        #region " Event for All Networking & Pipes "
        public delegate void NetworkDataReceivedHandler(object sender, NetworkDataReceivedEventArgs e);

        public class NetworkDataReceivedEventArgs : EventArgs
        {
            public object ReceivedMessage { get; internal set; }

            /// <summary>
            /// A handler sets this to reply. The server serializes and sends it when it is not
            /// null; when it is null, only the end marker is sent.
            /// </summary>
            public object AnswerMessage { get; set; }


            /// <summary>
            /// Constructs a new message arguments object for the use as 
            /// event argument when a message arrived.
            /// </summary>
            public NetworkDataReceivedEventArgs(object _ReceivedMessage)
            {
                AnswerMessage = null;
                ReceivedMessage = _ReceivedMessage;
            }

        }
        #endregion
        #region " How to Serialize and DeSerialize various Types "
        /// <summary>
        /// Splits the XML into 1024-byte chunks; the last chunk holds only the rest of the data.
        /// </summary>
        protected List<byte[]> ToByteList(object ObjectData)
        {
            List<byte[]> BytedataList = new List<byte[]>();
            MemoryStream StreamOfData = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(typeof(object));
            serializer.Serialize(StreamOfData, ObjectData);
            // Rewound so reading starts at the beginning of the XML. Without this, Read returns 0
            // at once and the list stays empty.
            StreamOfData.Position = 0;
            while (true)
            {
                byte[] buffer = new byte[1024];
                int count = StreamOfData.Read(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    break;
                }
                // Trims the last chunk to what was read. For example, 2500 bytes of XML give
                // chunks of 1024, 1024 and 452.
                Array.Resize(ref buffer, count);
                BytedataList.Add(buffer);
            }

            return BytedataList;
        }

        protected byte[] ToByte(object ObjectData)
        {
            MemoryStream StreamOfData = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(typeof(object));
            serializer.Serialize(StreamOfData, ObjectData);

            // ToArray returns the whole buffer whatever Position is, so no rewind is needed here.
            byte[] BytedataList = StreamOfData.ToArray();
            return BytedataList;
        }

        protected string ToString(object ObjectData)
        {
            StringWriter writer = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(object));
            serializer.Serialize(writer, ObjectData);

            // StringWriter reports UTF-16, so the XML declaration names utf-16; StreamString sends
            // the text as UTF-16 as well.
            return writer.ToString();

        }

        protected object ToObject(string Data)
        {
            StringReader reader = new StringReader(Data);
            XmlSerializer serializer = new XmlSerializer(typeof(object));
            // Reverses ToString, reading through the restricted reader settings.
            return serializer.Deserialize(XmlReader.Create(reader, CreateSafeReaderSettings()));
        }

        protected object ToObject(List<byte[]> ByteData)
        {
            MemoryStream byteStreamOfData = new MemoryStream();
            foreach (byte[] eachZeroLine in ByteData)
            {
                byteStreamOfData.Write(eachZeroLine, 0, eachZeroLine.Length);
            }
            // The chunks from ToByteList are joined back into one stream and rewound before
            // parsing.
            byteStreamOfData.Position = 0;

            XmlSerializer serializer = new XmlSerializer(typeof(object));
            return serializer.Deserialize(XmlReader.Create(byteStreamOfData, CreateSafeReaderSettings()));
        }

        /// <summary>
        /// With DtdProcessing.Prohibit, a document carrying a DOCTYPE throws XmlException instead
        /// of being processed. The null resolver means no external resource is fetched.
        /// </summary>
        private static XmlReaderSettings CreateSafeReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return settings;
        }

        #endregion

        // Little Helper to write strings over stream
        public class StreamString
        {
            private Stream ioStream;
            private UnicodeEncoding streamEncoding;
            /// <summary>
            /// Marks the end of one WriteString call; ReadString stops at a frame equal to this
            /// text.
            /// </summary>
            private string SeparatorString = "!**~Njölkentrödel*~*!";

            public StreamString(Stream ioStream)
            {
                this.ioStream = ioStream;
                // UTF-16 little-endian, two bytes for each character in the basic plane.
                streamEncoding = new UnicodeEncoding();
            }

            public void Close()
            {
                this.ioStream.Close();
            }

            // read stream
            public string ReadString()
            {
                StringBuilder builder = new StringBuilder();
                string readedString = "";

                // Joins frames until the separator frame arrives, so an empty string written by
                // WriteString comes back as "".
                while ((readedString = Read()) != SeparatorString)
                {
                    builder.Append(readedString);
                }

                return builder.ToString();
            }
            // write stream
            public void WriteString(string outString)
            {
                // An empty string is sent as the separator frame alone.
                if (outString.Length == 0)
                {
                    Write(SeparatorString);
                    return;
                }


                // Sends pieces of at most 255 characters. For 600 characters, Pos 0 sends 255, Pos
                // 255 sends 255, and Pos 510 sends the remaining 90 because 510 + 255 > 600. Pos
                // 765 then ends the loop.
                int stringLenghtPart = 255;
                int Pos = 0;
                while (Pos <= outString.Length - 1)
                {
                    Write(outString.Substring(Pos, Pos + stringLenghtPart > outString.Length ? outString.Length - Pos : stringLenghtPart));
                    Pos = Pos + stringLenghtPart;
                }
               

                Write(SeparatorString);
            }


            private string Read()
            {
                if (ioStream == null)
                {
                    return null;
                }

                // The two-byte length prefix is big-endian. For example, bytes 1 and 254 give 1 *
                // 256 + 254 = 510 bytes, which is one full 255-character piece.
                int len = ioStream.ReadByte() * 256;
                len += ioStream.ReadByte();
                var inBuffer = new byte[len];
                // A pipe or socket may deliver the bytes in several reads.
                for (int read = 0; read < len; )
                {
                    int count = ioStream.Read(inBuffer, read, len - read);
                    if (count == 0)
                        throw new EndOfStreamException();
                    read += count;
                }

                return streamEncoding.GetString(inBuffer);
            }

            private void Write(string outString)
            {
                if(ioStream == null)
                {
                    return;
                }

                byte[] outBuffer = streamEncoding.GetBytes(outString);
                int len = outBuffer.Length;
                // Capped because the prefix holds only two bytes; a piece from WriteString is at
                // most 510 bytes.
                if (len > UInt16.MaxValue)
                {
                    len = UInt16.MaxValue;
                }
                ioStream.WriteByte((byte)(len / 256));
                ioStream.WriteByte((byte)(len & 255));
                ioStream.Write(outBuffer, 0, len);
                // Flushed so each frame leaves at once, since the other side is blocked reading
                // it.
                ioStream.Flush();
            }
        }

    }
}
