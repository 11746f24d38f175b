using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro: how to share the workbook with end users.
    /// </summary>
    public class dlgIntro13InviteEndUsers : dlgIntroBase
    {
        public dlgIntro13InviteEndUsers() : base(Resources.Intro_InviteEndUsers, false)
        {
        }
    }
}
