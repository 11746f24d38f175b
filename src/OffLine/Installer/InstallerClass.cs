namespace OffLine.Installer
{
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;

[RunInstaller(true)]
public class InstallerClass : Installer
{
    public InstallerClass()
    {
        // Attach the 'Committed' and 'Committing' event handlers.
        this.Committed += new InstallEventHandler(MyInstaller_Committed);
        this.Committing += new InstallEventHandler(MyInstaller_Committing);
    }
    // Event handler for 'Committing' event.
    private void MyInstaller_Committing(object sender, InstallEventArgs e)
    {
    }
    // Event handler for 'Committed' event.
    private void MyInstaller_Committed(object sender, InstallEventArgs e)
    {
        MessageBox.Show($"TODO");
    }
    // Override the 'Install' method.
    public override void Install(IDictionary savedState)
    {
        base.Install(savedState);
    }

    // Override the 'Commit' method.
    public override void Commit(IDictionary savedState)
    {
        base.Commit(savedState);
    }

    // Override the 'Rollback' method.
    public override void Rollback(IDictionary savedState)
    {
        base.Rollback(savedState);
    }
}
}
