/*
 * Kinds of database manager, numbered from 1, so zero names none.
 */
namespace HAL.DbManager.Interfaces
{
    public enum DbManagerType
    {
        SQLite = 1,
        MySQL = 2
    }
}
