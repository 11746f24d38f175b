using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 2 (modeless, beside the connection dialog): how to connect to the database.
    /// </summary>
    public class dlgIntro02Connect : dlgIntroBase
    {
        public dlgIntro02Connect() : base(Resources.Intro_Connect, false)
        {
        }
    }
}
