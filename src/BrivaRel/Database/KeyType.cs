/*
 * Declares four key kinds, implicitly numbered zero through three in declaration order.
 */
namespace BrivaRel.Database
{
    public enum KeyType
    {
        Inserted,
        Updated,
        Deleted,
        Database,
    }
}
