/*
 * Navigation argument holding a scanned or entered code that must be non-null and non-empty.
 */
using System;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    public class QRCodeParameter
    {
        public string Code { get; }

        public QRCodeParameter(string code)
        {
            Guard.NotNull(code, nameof(code));
            // Only the length is checked, so a whitespace-only code is accepted.
            Guard.That<ArgumentException>(code.Length > 0, "The given code is empty", nameof(code));
            Code = code;
        }
    }
}
