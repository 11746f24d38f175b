using System.Windows.Forms;

namespace BrivaRel
{
    public partial class dlgFeatureNotSupportedInPlan : Form
    {

    }
}
