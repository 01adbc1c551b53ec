/*
 * Serializes an object of type T as indented UTF-8 XML onto a stream the caller owns.
 */
using Torvitec.App.Core.IO;
using System.IO;
using System.Text;
using System.Xml;

namespace Torvitec.BlueControl.Core.IO.Xml
{
    public class XmlDtoWriter<T> : IWriter<T>
        where T : class
    {
        private readonly Stream _stream;

        public XmlDtoWriter(Stream stream)
        {
            _stream = stream;
        }

        public void Write(T output)
        {
            var serializer = XmlDto.CreateSerializer<T>();
            var writerSettings = new XmlWriterSettings
            {
                CloseOutput = false,
                Encoding = Encoding.UTF8,
                Indent = true
            };

            // Disposing the XmlWriter flushes the output, but CloseOutput false leaves the stream
            // open for the caller.
            using (var xmlWriter = XmlWriter.Create(_stream, writerSettings))
            {
                serializer.Serialize(xmlWriter, output);
            }
        }
    }
}
