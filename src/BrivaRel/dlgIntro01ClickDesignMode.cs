using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 1 (modeless): asks the user to turn on design mode.
    /// </summary>
    public class dlgIntro01ClickDesignMode : dlgIntroBase
    {
        public dlgIntro01ClickDesignMode() : base(Resources.Intro_ClickDesignDialog, false)
        {
        }
    }
}
