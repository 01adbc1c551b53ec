/*
 * Exposes a MinuteChanged event with the plain EventHandler signature.
 */
using System;

namespace Torvitec.BlueControl.Core.Timers
{
    public interface ITimerService
    {
        event EventHandler MinuteChanged;
    }
}
