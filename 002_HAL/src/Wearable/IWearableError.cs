/*
 * Error from a wearable, exposing only a numeric code.
 */
namespace HAL.Wearable
{
    public interface IWearableError
    {

        int ErrorCode { get; }

    }
}
