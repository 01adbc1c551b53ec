/*
 * Holds three fixed GUIDs, parsed from literals once when the class is first used, for other code
 * to reference.
 */
using System;

namespace SAL.BlueConnect.Helper
{
    class BlueConnectConstants
    {
        public BlueConnectConstants()
        {
        }

        internal static Guid BC_SERVICE = Guid.Parse("669a9001-0008-968f-e311-6050405558b3");
        internal static Guid BC_TX = Guid.Parse("669a900c-0008-968f-e311-6050405558b3");
        internal static Guid BC_RX = Guid.Parse("669a900a-0008-968f-e311-6050405558b3");
    }
}
