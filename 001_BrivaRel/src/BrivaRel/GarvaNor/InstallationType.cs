namespace BrivaRel.GarvaNor
{
    using System.Windows.Forms;
    using ServiceStack.Text;
    using System.Configuration.Install;


    public enum InstallationType
    {
        PerUser,
        PerMachine
    }
}
