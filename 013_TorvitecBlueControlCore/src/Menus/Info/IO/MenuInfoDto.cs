/*
 * Defines the XML shapes for menu info files and converts each entry to a MenuInfo. A list
 * serializes with a language attribute, a supported_controls array and one menuinfo element per
 * entry. Each entry carries its menu number as the number attribute, with description and
 * instructions as child elements. XmlSerializer needs the parameterless constructors, and the
 * list's constructor creates both collections because deserialization fills the get-only
 * properties by adding to the existing lists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Device.Serialization;

namespace Torvitec.BlueControl.Core.Menus.Info.IO
{
    public class MenuInfoDto
    {
        public MenuInfoDto()
        {
        }

        public MenuInfoDto(byte menuNumber, string description, string instructions)
        {
            MenuNumber = menuNumber;
            Description = description;
            Instructions = instructions;
        }

        [XmlAttribute("number")]
        public byte MenuNumber { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        /// <summary>
        /// IsNullable writes a null Instructions as an element marked xsi:nil instead of leaving it
        /// out.
        /// </summary>
        [XmlElement("instructions", IsNullable = true)]
        public string Instructions { get; set; }

        public MenuInfo ToMenuInfo()
        {
            return new MenuInfo(new MenuNumber(this.MenuNumber), this.Description, this.Instructions);
        }
    }

    [XmlType(TypeName = "menuinfos")]
    public class MenuInfoDtoList
    {
        public MenuInfoDtoList()
        {
            Infos = new List<MenuInfoDto>();
            SupportedControls = new List<SerializableControl>();
        }
        public MenuInfoDtoList(IEnumerable<SerializableControl> supportedControls, string language, IEnumerable<MenuInfoDto> infos)
        {
            // Both sequences are copied into new lists, so later changes to the arguments do not
            // affect this object; a null sequence throws ArgumentNullException.
            SupportedControls = new List<SerializableControl>(supportedControls);
            Language = language;
            Infos = new List<MenuInfoDto>(infos);
        }

        [XmlAttribute("language")]
        public string Language { get; set; }

        [XmlArray("supported_controls")]
        public List<SerializableControl> SupportedControls { get; }

        [XmlElement("menuinfo")]
        public List<MenuInfoDto> Infos { get; }
    }
}
