/*
 * Wraps a single non-null InAppMessageModel so it can be passed as a view model parameter.
 */
using Torvitec.App.Core.InAppMessage;
using Torvitec.App.Core.Models.InAppMessage;
using Torvitec.Core;

namespace Torvitec.App.Core.Models.ViewModelParameters
{
	public class InAppMessageParameter
	{
		public InAppMessageModel  InAppMessage { get; }

		public InAppMessageParameter(InAppMessageModel inAppMessage)
		{
			Guard.NotNull(inAppMessage, nameof(inAppMessage));

			// Keeps the reference, so later changes to the model, such as its read flag, are
			// visible through this parameter.
			InAppMessage = inAppMessage;
		}
	}
}
