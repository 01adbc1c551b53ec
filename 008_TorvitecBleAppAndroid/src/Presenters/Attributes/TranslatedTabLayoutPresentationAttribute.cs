using System;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace Torvitec.BleApp.Android.Presenters.Attributes;

/// <summary>
/// Extends the language binding facility added in <see cref="MvxTabLayoutPresentationAttribute"/>
/// with the icon a tab needs.
/// </summary>
/// <seealso cref="MvxTabLayoutPresentationAttribute" />
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class TranslatedTabLayoutPresentationAttribute : MvxTabLayoutPresentationAttribute
{
    /// <summary>
    /// Creates a new instance of the <see cref="TranslatedTabLayoutPresentationAttribute"/> class.
    /// </summary>
    /// <param name="title">The title of the tab.</param>
    /// <param name="iconResourceId">The resource id of the icon to display in the tab.</param>
    /// <param name="viewPagerResourceId">The resource id of the ViewPager to host the fragments.</param>
    /// <param name="tabLayoutResourceId">The resource id of the TabLayout to host the tabs.</param>
    /// <param name="activityHostViewModelType">The ViewModel that holds the ViewPager.</param>
    /// <param name="addToBackStack">
    /// Whether the fragment should be added to transaction backstack.
    /// When navigating adding to backstack with <i>addToBackStack</i> cause no additional entry to be
    /// created in backstack if reopened: instead of being re-launched as a new instance, the system refocus the existing one of type <i>viewType</i>
    /// in the history stack.
    /// </param>
    /// <param name="fragmentHostViewType">The Fragment that holds the ViewPager.</param>
    /// <param name="isCacheableFragment">Whether the fragment is cacheable.</param>
    public TranslatedTabLayoutPresentationAttribute(
        string title,
        int iconResourceId,
        int viewPagerResourceId,
        int tabLayoutResourceId,
        Type? activityHostViewModelType = null,
        bool addToBackStack = false,
        Type? fragmentHostViewType = null,
        bool isCacheableFragment = false)
        : base(
            Translate(title),
            viewPagerResourceId,
            tabLayoutResourceId,
            activityHostViewModelType,
            addToBackStack,
            fragmentHostViewType,
            isCacheableFragment)
    {
        // Only the icon is stored here; title, pager and tab layout are handled by the base
        // attribute.
        IconResourceId = iconResourceId;
    }

    /// <summary>
    /// The resource id of the icon to display in the tab.
    /// </summary>
    public int IconResourceId { get; }

    /// <summary>
    /// Translates a text.
    /// </summary>
    /// <param name="text">The text to translate.</param>
    /// <returns>The translated text.</returns>
    private static string Translate(string text)
    {
        // Resolved per call; fails if the language binder is not registered.
        return Mvx.IoCProvider!.Resolve<IMvxLanguageBinder>().GetText(text);
    }
}
