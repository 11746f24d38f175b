using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 5 (modeless): after a value was changed, how to save it to the database and refresh.
    /// </summary>
    public class dlgIntro05SaveAndRefresh : dlgIntroBase
    {
        public dlgIntro05SaveAndRefresh() : base(Resources.Intro_SaveAndRefresh, false)
        {
        }
    }
}
