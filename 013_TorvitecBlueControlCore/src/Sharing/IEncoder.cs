/*
 * Generic encoder with a contravariant input type, a covariant output type and one method.
 */
namespace Torvitec.BlueControl.Core.Sharing
{
	public interface IEncoder<in TIn, out TOut>
	{
		TOut Encode(TIn input);
	}
}
