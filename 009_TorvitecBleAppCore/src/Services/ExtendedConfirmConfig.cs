/*
 * Extends the library's confirm dialog settings with two flags marking either button destructive.
 */
using Acr.UserDialogs;

namespace Torvitec.BleApp.Core.Services
{
    public class ExtendedConfirmConfig : ConfirmConfig
    {
        public bool OkIsDestructive { get; set; }

        public bool CancelIsDestructive { get; set; }
    }
}
