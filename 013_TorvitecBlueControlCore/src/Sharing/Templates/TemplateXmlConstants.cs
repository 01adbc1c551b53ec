/*
 * Collects the string constants for a template XML format: element and attribute names, plus the
 * file extension, default file name and MIME type. Keeping them here gives every reader and writer
 * one shared spelling.
 */
namespace Torvitec.BlueControl.Core.Sharing.Templates
{
    public static class TemplateXmlConstants
    {
        public const string TemplatesElement = "templates";
        public const string TemplateElement = "template";
        public const string MenuElement = "menu";

        public const string NameAttribute = "name";
        public const string EngineAttribute = "engine";
        public const string VersionAttribute = "version";
        public const string RevisionAttribute = "revision";
        public const string IndexAttribute = "index";

        public const string ValueAttribute = "value";
        public const string ControlAttribute = "control";

        /// <summary>
        /// Stored without a leading dot.
        /// </summary>
        public const string TemplateFileExtension = "bluecontrol";
        public const string TemplateDefaultName = "bluecontrol_template";
        public const string TemplateFileMimeType = "text/xml";
    }
}
