/*
 * Connection states numbered from 1, so the default value 0 matches neither.
 */
namespace HAL.DbManager.Interfaces
{
    public enum ConnectionState
    {
        OPEN = 1,
        CLOSED = 2
    }
}
