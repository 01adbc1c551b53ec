/*
 * A text input field that switches its background between a gray and a red rounded border through
 * the HasError flag, which a binding can drive. Both drawables are loaded once at construction,
 * and each later HasError change reuses them.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.Content.Resources;
using Google.Android.Material.TextField;
using MvvmCross.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views
{
    [Register("eu.obratix.customers.torvitec.bluecontrol.RedBorderEditText")]
    public class RedBorderEditText : TextInputEditText, IMvxBindingContextOwner
    {
        public RedBorderEditText(Context context) : base(context) {
            Initialize();
        }

        public RedBorderEditText(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize();
        }

        public RedBorderEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize();

        }

        private void Initialize()
        {
            // This runs in every public constructor, so both shapes exist before HasError can be
            // set.
            defaultShape = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.rounded_border_gray, null);
            errorShape = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.rounded_border_red, null);
        }

        bool _hasError;
        Drawable defaultShape;
        Drawable errorShape;
        public bool HasError {
            get { return _hasError; }
            // Setting either value replaces Background, so a background set in XML stays only
            // until HasError is first assigned.
            set {

                _hasError = value;
                Background = value ? errorShape : defaultShape;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Reads and writes go through BindingContext, which is not created here and must be
        /// assigned first.
        /// </summary>
        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
    }
}
