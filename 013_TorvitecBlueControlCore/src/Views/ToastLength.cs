/*
 * Three toast display durations as TimeSpan values: 2, 3.5 and 5 seconds.
 */
using System;

namespace Torvitec.BlueControl.Core.Views
{
    public static class ToastLength
    {
        public static readonly TimeSpan Short = TimeSpan.FromSeconds( 2 );
        public static readonly TimeSpan Medium = TimeSpan.FromSeconds( 3.5 );
        public static readonly TimeSpan Long = TimeSpan.FromSeconds( 5 );
    }
}
