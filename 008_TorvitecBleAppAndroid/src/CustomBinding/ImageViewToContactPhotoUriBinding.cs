/*
 * A one-way MvvmCross target binding that shows a view-model URI string as an ImageView's picture.
 * A non-empty string is parsed with Uri.Parse and handed to SetImageURI for Android to load. A
 * null or empty string shows the drawable resource id passed to the constructor instead.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.WeakSubscription;
using Java.Lang;

namespace Torvitec.BleApp.Android.CustomBinding
{
    public class ImageViewToContactPhotoUriBinding : MvxConvertingTargetBinding
    {
        private readonly global::Android.Net.Uri _imageUriForBinding;
        /// <summary>
        /// This is the drawable resource id shown whenever the bound URI string is null or empty.
        /// </summary>
        private int _defaultRessource;

        protected ImageView ImageView
        {
            get { return Target as ImageView; }
        }

        public ImageViewToContactPhotoUriBinding(ImageView imageView, int defaultRessource)
           : base(imageView)
        {
            _defaultRessource = defaultRessource;
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        public override System.Type TargetValueType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            var imageView = (ImageView)target;
            // A non-string value makes this cast throw, while null passes through as null and
            // takes the fallback branch.
            var uriString = (string)value;
            // Only null and empty fall back, so a whitespace-only string still goes to Uri.Parse
            // and SetImageURI.
            if (uriString != null && uriString != string.Empty)
            {
                imageView.SetImageURI(global::Android.Net.Uri.Parse(uriString));
            }
            else
            {
                imageView.SetImageResource(_defaultRessource);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            if (isDisposing)
            {
                _imageUriForBinding?.Dispose();
            }
        }
    }
}
