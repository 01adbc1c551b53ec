/*
 * Stops users from selecting text in an EditText and reaching its copy and paste menu, and returns
 * the same EditText so calls can be chained.
 */
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Torvitec.BleApp.Android.Views.Extensions
{
    public static class EditTextExtensions
    {
        public static EditText DisablePaste(this EditText editText)
        {
            editText.CustomSelectionActionModeCallback = new CopyPasteDisabler();
            // A long press would otherwise start a text selection.
            editText.LongClickable = false;
            editText.SetTextIsSelectable(false);

            return editText;
        }

        private class CopyPasteDisabler : Java.Lang.Object, ActionMode.ICallback
        {
            public bool OnActionItemClicked(ActionMode? mode, IMenuItem? item)
            {
                return false;
            }

            /// <summary>
            /// Returning false here makes Android cancel the selection action mode, so no cut, copy
            /// or paste menu appears.
            /// </summary>
            public bool OnCreateActionMode(ActionMode mode, IMenu menu)
            {
                return false;
            }

            public void OnDestroyActionMode(ActionMode mode)
            {
            }

            public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
            {
                return false;
            }
        }
    }
}
