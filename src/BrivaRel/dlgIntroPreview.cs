using BrivaRel.Properties;

namespace BrivaRel
{
    /// <summary>
    /// Intro: what the preview of the first rows shows.
    /// </summary>
    public class dlgIntroPreview : dlgIntroBase
    {
        public dlgIntroPreview() : base(Resources.Intro_PreviewMode, false)
        {
        }
    }
}
