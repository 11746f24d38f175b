/*
 * Private nested enum with two values, for pivot and non-pivot column updates.
 */
namespace BrivaRel.Database
{

    public partial class Export
    {
        private enum UpdatePivotRowIterationType
        {
            UpdatePivotColumns = 0,
            UpdateNonPivotColumns = 1,
        }
    }
}
