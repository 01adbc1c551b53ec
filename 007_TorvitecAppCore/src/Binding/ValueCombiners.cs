/*
 * Holds shared single instances of the MvvmCross Not, Format, Or and And value combiners, so
 * callers reuse them instead of creating new ones.
 */
using MvvmCross.Binding.Combiners;

namespace Torvitec.App.Core.Binding
{
	public static class ValueCombiners
	{
		public static readonly MvxNotValueCombiner Not = new MvxNotValueCombiner();
		public static readonly MvxFormatValueCombiner Format = new MvxFormatValueCombiner();
		public static readonly MvxOrValueCombiner Or = new MvxOrValueCombiner();
		public static readonly MvxAndValueCombiner And = new MvxAndValueCombiner();
	}
}
