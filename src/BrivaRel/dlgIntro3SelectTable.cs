using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 3 (modeless, beside the designer pane): how to select a table.
    /// </summary>
    public class dlgIntro3SelectTable : dlgIntroBase
    {
        public dlgIntro3SelectTable() : base(Resources.Intro_SelectTable, false)
        {
        }
    }
}
