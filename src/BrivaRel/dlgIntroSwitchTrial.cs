using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro: how to switch the trial between the Designer and Editor roles.
    /// </summary>
    public class dlgIntroSwitchTrial : dlgIntroBase
    {
        public dlgIntroSwitchTrial() : base(Resources.Intro_SwitchTrial, false)
        {
        }
    }
}
