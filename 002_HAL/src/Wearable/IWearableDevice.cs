/*
 * A wearable device identified by a string Id and disposable.
 */
using System;

namespace HAL.Wearable
{
    public interface IWearableDevice : IDisposable
    {
        string Id { get; }

    }
}
