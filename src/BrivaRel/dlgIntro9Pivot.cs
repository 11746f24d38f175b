using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro: what the Pivot tab of the designer does.
    /// </summary>
    public class dlgIntro9Pivot : dlgIntroBase
    {
        public dlgIntro9Pivot() : base(Resources.Intro_Pivot, false)
        {
        }
    }
}
