/*
 * Date validity of a key: not yet valid, currently valid, invalid, or unknown.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum KeyDateValidity
    {
        NotYetValid,
        CurrentlyValid,
        Invalid,
        Unknown,
    }
}
