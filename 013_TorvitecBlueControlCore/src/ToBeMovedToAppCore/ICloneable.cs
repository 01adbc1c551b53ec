/*
 * Adds a typed Clone that hides the object-returning System.ICloneable one.
 */
using System;

namespace Torvitec.BlueControl.Core.ToBeMovedToAppCore
{
    public interface ICloneable<out T> : ICloneable
    {
        new T Clone();
    }
}
