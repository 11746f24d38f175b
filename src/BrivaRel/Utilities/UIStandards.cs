namespace BrivaRel.Utilities
{
    class UIStandards
    {
        //Dialog Buttons in Vertical Orientation
        public const int DialogButtonGap = 6;

        //Controls
        public const int EdgeGap = 9;

        /// <summary>
        /// For example, EdgeGap 9 plus this 9 gives a full space of 18.
        /// </summary>
        public const int ControlGroupGap = 9; // add this to EdgeGap to get full space

        public UIStandards()
        {
        }
    }
}
