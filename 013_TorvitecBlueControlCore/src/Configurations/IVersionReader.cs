/*
 * A single-method source of a System.Version value, read on demand.
 */
using System;

namespace Torvitec.BlueControl.Core.Configurations
{
    public interface IVersionReader
    {
        Version Read();
    }
}
