/*
 * Binds a read-only byte collection from the view model to an ImageView in one direction. The
 * bytes are decoded as a bitmap, and a drawable resource given at construction is shown when there
 * are no bytes.
 */
using System.Collections.ObjectModel;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace Torvitec.App.Android.Bindings
{
    public class ByteToImageViewBinding : MvxConvertingTargetBinding
    {
        /// <summary>
        /// Drawable resource id that is shown whenever the bound value is null or empty.
        /// </summary>
        private int _defaultRessource;
        protected ImageView ImageView => Target as ImageView;

        public ByteToImageViewBinding(ImageView imageView, int defaultRessource) : base(imageView)
        {
            _defaultRessource = defaultRessource;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override System.Type TargetValueType => typeof(ImageView);
        protected override void SetValueImpl(object target, object value)
        {
            ImageView imageView = (ImageView)target;
            ReadOnlyCollection<byte> data = (ReadOnlyCollection<byte>)value;
            // Only null or an empty collection falls back to the default resource; bytes that do
            // not decode still take the bitmap branch. A non-null value of any other type fails at
            // the cast above.
            if (data != null && data.Count > 0)
            {
                // The bytes are copied into a new array because BitmapFactory.DecodeByteArray
                // takes a byte[] with an offset and a length.
                byte[] bytes = new byte[data.Count];
                data.CopyTo(bytes, 0);
                imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length));
            }
            else
            {
                imageView.SetImageResource(_defaultRessource);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
        }
    }
}
