using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro step 4: asks the user to change a value in the loaded table.
    /// </summary>
    public class dlgIntroUpdateAValue : dlgIntroBase
    {
        public dlgIntroUpdateAValue() : base(Resources.Intro_UpdateFirstValue, false)
        {
        }
    }
}
