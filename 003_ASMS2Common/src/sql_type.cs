/*
 * Names the three kinds of SQL statement: select, insert and update.
 */
namespace ASMS2.Common
{
    public enum sql_type
    {
        select,
        insert,
        update
    }
}
