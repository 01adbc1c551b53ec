/*
 * Turns a byte range into the sequence of every value from its minimum to its maximum.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Torvitec.BlueControl.Core.ToBeMovedToAppCore
{
    public static class RangeExtensions
    {
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static IEnumerable<byte> Values( this Range<byte> range ) => Generate( range.Minimum, range.Maximum ).Select( v => (byte)v );

        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        private static IEnumerable<int> Generate( int min, int max ) => Enumerable.Range( min, max - min + 1 );
    }
}
