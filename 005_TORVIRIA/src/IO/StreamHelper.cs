/*
 * Wraps a string in a rewound in-memory stream for code that reads from a Stream.
 */
namespace TORVIRIA.IO
{
    /// <summary>
    /// Helperclass to convert some structures to Stream
    /// </summary>
    public class StreamHelper
    {
        public static System.IO.Stream GenerateFromString(string s)
        {
            var stream = new System.IO.MemoryStream();
            var StreamWriterObj = new System.IO.StreamWriter(stream);
            StreamWriterObj.Write(s);
            StreamWriterObj.Flush();
            // Without rewinding, a reader would start at the end and see nothing.
            stream.Position = 0;
            return stream;
        }
    }
}
