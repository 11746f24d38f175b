using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro: shown when data is loaded in preview mode.
    /// </summary>
    public class dlgIntro12PreviewMode : dlgIntroBase
    {
        public dlgIntro12PreviewMode() : base(Resources.Intro_PreviewMode, false)
        {
        }
    }
}
