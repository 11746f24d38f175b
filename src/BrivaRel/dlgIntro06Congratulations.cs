using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 6: shown after the first changes were saved to the database.
    /// </summary>
    public class dlgIntro06Congratulations : dlgIntroBase
    {
        public dlgIntro06Congratulations() : base(Resources.Intro_Congratulations, false)
        {
        }
    }
}
