using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 0: the welcome screen shown after the intro was reset to show again.
    /// </summary>
    public class dlgIntro00WelcomeBack : dlgIntroBase
    {
        public dlgIntro00WelcomeBack() : base(Resources.Intro_WelcomeBack, true)
        {
        }
    }
}
