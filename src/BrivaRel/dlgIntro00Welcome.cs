using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 0: the welcome screen shown the first time the intro runs.
    /// </summary>
    public class dlgIntro00Welcome : dlgIntroBase
    {
        public dlgIntro00Welcome() : base(Resources.Intro_WelcomeDialog, true)
        {
        }
    }
}
