/*
 * Element and attribute names for reading warnings XML, kept in one place so every reader uses the
 * same spelling.
 */
namespace Torvitec.BlueControl.Core.Device.Api.Warnings.Input.Xml
{
    public static class XmlConstants
    {
        /* Tags */

        public const string ErrorsTag = "errors";

        public const string MainErrorTag = "main";

        public const string PlaceholderTag = "placeholder";

        public const string SubErrorTag = "sub";

        public const string ControlTag = "control";

        public const string SupportedControlsTag = "supported_controls";

        /* Attributes */

        public const string LanguageAttribute = "language";

        /// <summary>
        /// Main and sub entries share the same attribute names for value and text; the separate
        /// constants only tell the two uses apart in code.
        /// </summary>
        public const string MainValueAttribute = "value";
        
        public const string SubValueAttribute = "value";

        public const string MainTextAttribute = "text";

        public const string SubTextAttribute = "text";

        public const string SubHintAttribute = "hint";

        public const string SubPriorityAttribute = "priority";

        public const string ControlTypeAttribute = "control_type";

        public const string ControlUnitAttribute = "control_unit";



    }
}
