/*
 * Enumerates two installation kinds; PerUser is zero, PerMachine is one.
 */
namespace BrivaRel.GarvaNor
{
    using System.Windows.Forms;
    using System.Configuration.Install;


    public enum InstallationType
    {
        PerUser,
        PerMachine
    }
}
