/*
 * A tab-layout presentation attribute that passes its title through the language binder from the
 * MvvmCross IoC container before handing it to the base attribute. It also carries an icon
 * resource ID. The translation runs in the constructor, so the text is fixed whenever the
 * attribute is instantiated.
 */
using System;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Presenters.Attributes
{
    /// <summary>
    /// Multiple instances are allowed, so one view class can be presented as several tabs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TranslatedTabLayoutPresentationAttribute : MvxTabLayoutPresentationAttribute
    {
        public int IconResourceId { get; }

        public TranslatedTabLayoutPresentationAttribute(string title, int iconResourceId,  
            int viewPagerResourceId, int tabLayoutResourceId, Type activityHostViewModelType = null, 
            bool addToBackStack = false, Type fragmentHostViewType = null, bool isCacheableFragment = false)
            : base(Translate(title), viewPagerResourceId, tabLayoutResourceId, 
                activityHostViewModelType, addToBackStack, fragmentHostViewType, isCacheableFragment)
        {
            IconResourceId = iconResourceId;
        }

        private static string Translate( string text )
        {
            // Resolve throws if no IMvxLanguageBinder is registered.
            return MvvmCross.Mvx.IoCProvider.Resolve<IMvxLanguageBinder>().GetText(text);
        }
    }
}
