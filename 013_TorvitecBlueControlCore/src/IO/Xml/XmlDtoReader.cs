/*
 * Deserializes one object of type T from a stream the caller owns and keeps open. Each Read builds
 * a new serializer and XmlReader that start at the stream's current position.
 */
using Torvitec.Core;
using System.IO;
using System.Xml;

namespace Torvitec.BlueControl.Core.IO.Xml
{
    public class XmlDtoReader<T>
        where T : class
    {
        private readonly Stream _stream;

        public XmlDtoReader(Stream stream)
        {
            Guard.NotNull(stream, nameof(stream));
            _stream = stream;
        }

        public T Read()
        {
            var serializer = XmlDto.CreateSerializer<T>();
            // With CloseInput false, the stream stays open after the reader is disposed; no schema
            // validation is done.
            var readerSettings = new XmlReaderSettings
            {
                CloseInput = false,
                ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None,
                ValidationType = ValidationType.None
            };

            using (var xmlReader = XmlReader.Create(_stream, readerSettings))
            {
                return (T)serializer.Deserialize(xmlReader);
            }
        }
    }
}
