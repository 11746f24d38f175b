/*
 * Declares five int-backed lookup kinds.
 */
namespace BrivaRel.GarvaNor.Data
{
    public enum LookupTypes : int
    {
        /// <summary>
        /// Members number up from zero, so the default value is Database, not NotSet.
        /// </summary>
        Database,
        FixedList,
        DROPDOWN,
        NotSet,
        SQLStatement
    }
}
