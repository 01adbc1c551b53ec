using System.Collections.Generic;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.Presenters.Hints
{
	/// <summary>
	/// PopToRootOrClearStackPresentationHint is a custom hint derived from <see cref="MvxPopToRootPresentationHint"/>.
	/// </summary>
	public class PopToRootOrClearStackPresentationHint : MvxPopToRootPresentationHint
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PopToRootOrClearStackPresentationHint"/> ctor.
		/// </summary>
		/// <param name="animated">Defines if the presentation should be animated.</param>
		public PopToRootOrClearStackPresentationHint(bool animated = true) : base(animated)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PopToRootOrClearStackPresentationHint"/> class.
		/// </summary>
		/// <param name="body">Bundle of custom data. Value and key are passed to the destiantion view.</param>
		/// <param name="animated">Defines if the presentation should be animated.</param>
		public PopToRootOrClearStackPresentationHint(MvxBundle body, bool animated = true) : base(body, animated)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="PopToRootOrClearStackPresentationHint"/> ctor for creation from json.
		/// </summary>
		/// <param name="hints">Dictionary of custom data. Value and key are passed to the destiantion view.</param>
		/// <param name="animated">Defines if the presentation should be animated.</param>
		public PopToRootOrClearStackPresentationHint(IDictionary<string,string> hints, bool animated = true) : base(hints, animated)
		{
		}
	}
}
