/*
 * Creates the XmlSerializer for T that XmlDtoReader and XmlDtoWriter each request on every call.
 */
namespace Torvitec.BlueControl.Core.IO.Xml
{
    using System.Xml.Serialization;

    public static  class XmlDto
    {
        public static  XmlSerializer CreateSerializer<T>() where T: class
        {
            return new XmlSerializer(typeof(T));
        }
    }
}
