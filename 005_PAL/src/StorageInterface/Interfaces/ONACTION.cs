/*
 * Three possible actions: delete, update, or take no action.
 */
namespace PAL.StorageInterface.Interfaces
{
    public enum ONACTION
    {
        DELETE, UPDATE, NO_ACTION
    }
}
