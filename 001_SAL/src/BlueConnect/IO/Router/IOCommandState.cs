/*
 * Names the stages of an I/O command, with implicit values 0 to 4.
 */
namespace SAL.BlueConnect.IO.Router
{
    public enum IOCommandState
    {
        INITIAL,
        IN_PROGRESS,
        ERROR,
        FINISHED,
        FINAL
    }
}
