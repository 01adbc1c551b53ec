/*
 * Two action types: no action type, or cascade.
 */
namespace PAL.StorageInterface.Interfaces
{
    public enum ONACTIONTYPE
    {
        NO_ACTION_TYPE, CASCADE
    }
}
