/*
 * Exception thrown when no menu info file path can be found for a language and control, even after
 * the fallback language.
 */
using System;

namespace Torvitec.BlueControl.Core.Menus.Info
{
    public class MenuInfoNotFoundException : Exception
    {
        public MenuInfoNotFoundException()
        {
        }

        public MenuInfoNotFoundException(String message) : base(message)
        {
        }

        public MenuInfoNotFoundException(String message, Exception innerException) :
            base(message, innerException)
        {
        }
    }
}
