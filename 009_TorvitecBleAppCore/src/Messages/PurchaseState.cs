/*
 * Three purchase stages: START is 0, SUCCESS is 1 and FAILED is 2.
 */
namespace Torvitec.BleApp.Core.Messages
{
    public enum PurchaseState
    {
        START = 0,

        SUCCESS = 1,

        FAILED = 2,
    }
}
