using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using System.Xml.Serialization;

namespace Torvitec.BlueControl.Core.Device.Serialization
{
    /// <summary>
    /// XML element "control" with type and unit as attributes; the parameterless constructor is
    /// needed by XmlSerializer.
    /// </summary>
    [XmlType("control")]
    public class SerializableControl
    {
        /// <summary>
        /// Gets or sets the type of the control.
        /// </summary>
        [XmlAttribute("control_type")]
        public string ControlType { get; set; } = null!;

        /// <summary>
        ///   Gets or sets the name of the control.
        /// </summary>
        [XmlAttribute("control_unit")]
        public string ControlUnit { get; set; } = null!;

        public SerializableControl() { }

        public SerializableControl(string controlType, string controlUnit)
        {
            ControlType = controlType;
            ControlUnit = controlUnit;
        }

        /// <summary>
        /// Both names come from the menu concept index for the given control.
        /// </summary>
        public SerializableControl(Control control)
            : this(
                  MenuConceptIndex.ControlTypeNameOf(control),
                  MenuConceptIndex.ControlNameFor(control))
        {
        }
    }
}
