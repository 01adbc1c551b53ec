/*
 * Carries the items, title, button captions and colors for an onboarding screen. Only the item
 * collection is required. The other values are stored as given.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;

using Torvitec.App.Core.ViewModels;

namespace Torvitec.App.Core.Models.ViewModelParameters
{
	public class OnboardingViewModelParameter
	{
		/// <summary>
		/// Holds the caller's ObservableCollection, so items added or removed elsewhere are seen
		/// here.
		/// </summary>
		public ObservableCollection<OnboardingItemViewModel> OnboardingItems { get; }
		public string NextButtonCaption { get; }
		public string PreviousButtonCaption { get; }
		public string CancelButtonCaption { get; }
		public string ScreenTitle { get; }
		public Color ButtonInteractionColor { get; }
		/// <summary>
		/// These are System.Drawing.Color values, not MAUI colors.
		/// </summary>
		public Color DefaultColor { get; }
		

		public OnboardingViewModelParameter (
			string screenTitle,
			ObservableCollection<OnboardingItemViewModel> onboardingItems,
			string nextButtonCaption,
			string previousButtonCaption,
			string cancelButtonCaption,
			Color buttonInteractionColor,
			Color defaultColor
		)
			{
			// Only the item collection is checked. The title and captions may be null. A null
			// collection raises NullReferenceException rather than ArgumentNullException.
			if (onboardingItems == null) {
				throw new NullReferenceException($"{nameof(onboardingItems)} is null");
			}

			ScreenTitle = screenTitle;
			OnboardingItems = onboardingItems;
			NextButtonCaption = nextButtonCaption;
			PreviousButtonCaption = previousButtonCaption;
			CancelButtonCaption = cancelButtonCaption;
			ButtonInteractionColor = buttonInteractionColor;
			DefaultColor = defaultColor;
		}
	}
}
