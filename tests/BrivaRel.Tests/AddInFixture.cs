using System;
using System.IO;
using BrivaRel.GarvaNor;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;
using Xunit;

// Mono's configuration and Windows Forms are not safe to start from two threads at once: all tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrivaRel.Tests
{
    // Globals.SSAddIn and Globals.Factory can be set once per process: the tests that need them share
    // this one add-in, started on the host stand-in's application as the host starts it (with a new
    // workbook open and the user's data folder, holding the settings of an earlier run, in a folder of
    // the tests' own), and run one after another.
    public class AddInFixture
    {
        public AddInFixture()
        {
            string configHome = Path.Combine(Path.GetTempPath(), "BrivaRel.Tests." + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            // A machine the add-in has run on before: its settings file is there.
            Directory.CreateDirectory(Path.Combine(configHome, "BrivaRel"));
            File.WriteAllText(Path.Combine(configHome, "BrivaRel", "ApplicationSettings.xml"), Serializing.SerializeToXMLString(new PersistedApplicationSettings()));
            var application = new Application();
            application.Workbooks.Add();
            var factory = new ApplicationFactory(application);
            AddInBase.Start(typeof(SSAddIn), factory);
        }
    }

    [CollectionDefinition("Globals.SSAddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
