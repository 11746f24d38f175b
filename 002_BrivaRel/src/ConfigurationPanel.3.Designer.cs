namespace BrivaRel
{
    public partial class ConfigurationPanel : global::System.Windows.Forms.UserControl
    {
    }
}
