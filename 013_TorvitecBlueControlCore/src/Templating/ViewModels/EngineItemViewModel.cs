/*
 * Pairs an Engine model with its display label for the engine selection list.
 */
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.ViewModels.ListItems;

namespace Torvitec.BlueControl.Core.Templating.ViewModels
{
    public class EngineItemViewModel : LabelItemViewModel<Engine>
    {
        public EngineItemViewModel(Engine model, string label) : base(model, label)
        {
        }
    }
}
