/*
 * Shared spacing constants for dialog buttons, form edges and groups of controls.
 */
namespace BrivaRel.Utilities
{
    class UIStandards
    {
        public const int DialogButtonGap = 6;
        public const int EdgeGap = 9;
        public const int ControlGroupGap = 9;
    }
}
