/*
 * Produces the supported-controls text by grouping menu concepts by control and, within each
 * control, by engine, merging and deduplicating the supported versions of each engine. It walks
 * these groups and drives a formatter resolved from the IoC provider, which decides how the text
 * looks.
 */
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Menus.Services
{
    public class SupportedControlsService
        : ISupportedControlsService
    {
        private readonly IMenuConceptIndex _menuConceptIndex;
        private readonly IMvxIoCProvider _ioCProvider;

        public SupportedControlsService(
            IMenuConceptIndex menuConceptIndex, IMvxIoCProvider ioCProvider)
        {
            _menuConceptIndex = menuConceptIndex;
            _ioCProvider = ioCProvider;
        }

        public string SupportedControlsText<TFormatter>()
            where TFormatter : class, ISupportedControlsFormatter
        {
            // A new formatter is constructed on each call, so text built by an earlier call does
            // not carry over.
            var formatter = _ioCProvider.IoCConstruct<TFormatter>();

            // GroupBy keeps groups in the order their keys first appear, so the output follows the
            // order of MenuConcepts.
            var controls = _menuConceptIndex.MenuConcepts
                .GroupBy(
                    c => c.Control,
                    (key, groupedControls) => new
                    {
                        Control = key,
                        Engines = groupedControls.GroupBy(
                            c => c.Engine,
                            (engineKey, groupedEngines) => new
                            {
                                Engine = engineKey,
                                SupportedVersions = groupedEngines.SelectMany(c => c.SupportedVersions)
                                    .Distinct()
                            })
                    });

            foreach (var control in controls)
            {
                formatter.AddControl(control.Control);

                foreach (var engine in control.Engines)
                {
                    formatter.AddEngine(engine.Engine);

                    foreach (var version in engine.SupportedVersions)
                    {
                        formatter.AddVersion(version);
                    }

                    // Call order per control is AddControl, then, for each engine, AddEngine, its
                    // versions and OnEngineWasAdded, then OnControlAdded; AssembleText comes last.
                    formatter.OnEngineWasAdded();
                }

                formatter.OnControlAdded();
            }

            return formatter.AssembleText();
        }
    }
}
