/*
 * Result parameter with a bool result, started either from a KeyCreationParameter or from an
 * ApplianceParameter. Each constructor sets one of the two properties and leaves the other null,
 * so callers have to check which one is present.
 */
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.Core;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.Models.ViewModelResults
{
    public class KeyCreationResultParameter : BaseViewModelResultParameter<bool>
    {
        public KeyCreationParameter KeyCreationParameter { get; set; }
        public ApplianceParameter ApplianceParameter { get; set; }

        
        public KeyCreationResultParameter(KeyCreationParameter keyCreationParameter)
        {
            Guard.NotNull(keyCreationParameter, nameof(keyCreationParameter));
            KeyCreationParameter = keyCreationParameter;
        }

        public KeyCreationResultParameter(ApplianceParameter applianceParameter)
        {
            Guard.NotNull(applianceParameter, nameof(applianceParameter));
            // KeyCreationParameter stays null on this path.
            ApplianceParameter = applianceParameter;
        }
    }
}
