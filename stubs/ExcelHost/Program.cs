// Stand-in for the spreadsheet host's start, which can't be had here: creates the host application, loads the
// add-in (type BrivaRel.SSAddIn from BrivaRel.dll) and runs its start-up as the host does, opens the workbook
// named on the command line or a new one, and shows the host window.
//
// usage: ExcelHost.exe [--addin PATH/BrivaRel.dll] [--no-addin] [WORKBOOK]
//   Without --addin, BrivaRel.dll is looked for beside ExcelHost.exe. If the assembly or the type is missing,
//   the host starts without an add-in.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.HostWindow;
using Microsoft.Office.Tools;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    internal static class Program
    {
        private const string AddInTypeName = "BrivaRel.SSAddIn";

        [STAThread]
        private static int Main(string[] args)
        {
            string addInPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrivaRel.dll");
            string workbook = null;
            bool noAddIn = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--addin" && i + 1 < args.Length) addInPath = args[++i];
                else if (args[i] == "--no-addin") noAddIn = true;
                else if (args[i] == "--help" || args[i] == "-h") { Console.WriteLine("usage: ExcelHost.exe [--addin PATH/BrivaRel.dll] [--no-addin] [WORKBOOK]"); return 0; }
                else workbook = args[i];
            }

            Application.EnableVisualStyles();
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) =>
            {
                Console.Error.WriteLine("Unhandled: " + e.Exception);
                MessageBox.Show(e.Exception.Message, "Spreadsheet host (stand-in)", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };

            var app = new Excel.Application();
            var factory = new Microsoft.Office.Tools.Excel.ApplicationFactory(app);
            var form = new HostForm(app, factory);
            form.CreateControl();   // the window handle exists before the add-in starts (Application.Hwnd)
            var handle = form.Handle;

            // A new book is open when the add-in starts, as when the host opens with a new book. A workbook named on the
            // command line opens once the host window is up and the add-in is loaded, as the host opens it: the add-in
            // gets its WorkbookOpen then.
            if (workbook == null) app.Workbooks.Add();
            else form.Shown += (s, e) => app.Workbooks.Open(Path.GetFullPath(workbook));

            AddInBase addIn = noAddIn ? null : LoadAddIn(addInPath, factory);

            form.FormClosed += (s, e) =>
            {
                try { addIn?.Stop(); } catch (Exception ex) { Console.Error.WriteLine("Add-in shutdown failed: " + ex); }
            };
            Application.Run(form);
            return 0;
        }

        /// <summary>Finds BrivaRel.SSAddIn in the add-in assembly and runs its start-up; null (no add-in) if either is missing.</summary>
        private static AddInBase LoadAddIn(string path, Microsoft.Office.Tools.Excel.ApplicationFactory factory)
        {
            if (!File.Exists(path)) { Console.Error.WriteLine($"No add-in: {path} not found; starting without an add-in."); return null; }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var file = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Type type;
            try { type = Assembly.LoadFrom(path).GetType(AddInTypeName, false); }
            catch (Exception ex) { Console.Error.WriteLine($"No add-in: {path} could not be loaded ({ex.Message}); starting without an add-in."); return null; }
            if (type == null || !typeof(AddInBase).IsAssignableFrom(type))
            {
                Console.Error.WriteLine($"No add-in: {AddInTypeName} (an AddInBase) is not in {path}; starting without an add-in.");
                return null;
            }
            try
            {
                var addIn = AddInBase.Start(type, factory);
                Console.Error.WriteLine($"Add-in {AddInTypeName} started from {path}.");
                return addIn;
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                Console.Error.WriteLine("Add-in start-up failed: " + inner);
                MessageBox.Show("The add-in failed to start: " + inner.Message, "Spreadsheet host (stand-in)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }
    }
}
