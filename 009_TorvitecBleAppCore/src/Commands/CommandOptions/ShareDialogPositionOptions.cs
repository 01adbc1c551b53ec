/*
 * Carries the screen rectangle a share dialog is anchored to; the parameterless constructor uses
 * Rectangle.Empty, whose position and size are zero.
 */
using System.Drawing;

namespace Torvitec.BleApp.Core.Commands.CommandOptions
{
    public class ShareDialogPositionOptions
    {
        public Rectangle Rectangle
        {
            get;
            set;
        }

        public ShareDialogPositionOptions(Rectangle rectangle)
        {
            Rectangle = rectangle;
        }

        public ShareDialogPositionOptions()
        {
            Rectangle = Rectangle.Empty;
        }
    }
}
