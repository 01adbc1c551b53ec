/*
 * Builds a plain-text outline of supported controls: each control on its own line, its engines
 * indented by three spaces, and their versions indented by six spaces with a bullet. A blank line
 * follows each engine and each control. AssembleText returns everything appended so far, so one
 * instance holds one outline.
 */
using System.Text;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;

namespace Torvitec.BlueControl.Core.Menus.Services
{
    public class SupportedControlsListFormatter
        : ISupportedControlsFormatter
    {
        private readonly StringBuilder _builder;

        public SupportedControlsListFormatter()
        {
            _builder = new StringBuilder();
        }

        public void AddControl(Control control)
        {
            _builder.AppendLine(MenuConceptIndex.VerboseNameForControl(control));
        }

        public void AddEngine(Engine engine)
        {
            _builder.AppendLine("   " + MenuConceptIndex.EngineNameOf(engine));
        }

        public void AddVersion(ControlVersion version)
        {
            _builder.AppendLine("      * " + version.Version);
        }

        public void OnEngineWasAdded()
        {
            _builder.AppendLine();
        }

        public void OnControlAdded()
        {
            _builder.AppendLine();
        }

        public string AssembleText()
        {
            return _builder.ToString();
        }
    }
}
