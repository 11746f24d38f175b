using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Forms;
using BrivaRel.Services.GlobalEvents;
using GarvaNor;
using GarvaNor.Data.AddIn;
using System.Diagnostics.CodeAnalysis;

namespace BrivaRel
{
    /// <summary>
    /// Provides misc. utilities for BrivaRel.
    /// </summary>
    public class AddinUtilities
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AddinUtilities"/> class.
        /// </summary>
        public AddinUtilities()
        {
            
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Uses ExceptionHandlingWrapper for exception handling.
        /// </summary>
        /// <param name="strErrMsg"> Caught exception message</param>
        /// <param name="strMethod"> Name of the method or property in which exception was caught</param>
        /// <summary>
        /// Reads the databases and tables the listing command returns (database, schema and table
        /// name, in that column order) into the command's connection.
        /// </summary>
        public static async System.Threading.Tasks.Task GetDatabaseObjectsListingAsync(Database.SSDbCommand objDBCommand)
        {
            List<DatabaseInfo> lstDatabases = new List<DatabaseInfo>();
            using (var objReader = await objDBCommand.ExecuteReaderAsync())
            {
                while (await objReader.ReadAsync())
                {
                    string strDatabaseName = objReader[0].ToString();
                    DatabaseInfo objDatabase = lstDatabases.Find(x => x.Name == strDatabaseName);
                    if (objDatabase == null)
                    {
                        objDatabase = new DatabaseInfo() { Name = strDatabaseName };
                        lstDatabases.Add(objDatabase);
                    }
                    objDatabase.Tables.Add(new TableInfo() { Schema = objReader[1].ToString(), Name = objReader[2].ToString() });
                }
            }
            objDBCommand.DBConnection.LstDatabasesAndTablesOnServer = lstDatabases;
        }

        public static void HandleError(string strErrMsg, string strMethod )
        {
            LogHandler.LogError(strErrMsg, strMethod);
        }

        /// <summary>
        /// Shows information message in standard format.
        /// Uses MessageBox.Show overload without parent window.
        /// </summary>
        /// <param name="strMsg"> The information message </param>
        public static void ShowInfoMsg(string strMsg)
        {
            DialogResult result = MessageBox.Show(strMsg, SSConstants.c_strAppTitle,
                         MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows information message in standard format.
        /// </summary>
        /// <param name="Owner"> The owner of the message box </param>
        /// <param name="strMsg"> The information message </param>
        public static void ShowInfoMsg(IWin32Window Owner, string strMsg)
        {
            DialogResult result = MessageBox.Show(Owner, strMsg, SSConstants.c_strAppTitle,
                         MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows warning message in standard format.
        /// Uses MessageBox.Show overload without parent window.
        /// </summary>
        /// <param name="strMsg"> The warning message </param>
        public static void ShowWarningMsg(string strMsg)
        {
            DialogResult result = MessageBox.Show(strMsg, SSConstants.c_strAppTitle,
                         MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Shows warning message in standard format.
        /// </summary>
        /// <param name="Owner"> The owner of the message box </param>
        /// <param name="strMsg"> The warning message </param>
        public static void ShowWarningMsg(IWin32Window Owner, string strMsg)
        {
            // Button1 is the only button with OK, so naming it as default matches the other
            // overloads.
            MessageBox.Show(Owner, strMsg, SSConstants.c_strAppTitle,
                         MessageBoxButtons.OK, MessageBoxIcon.Warning, 
                          MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Shows error message in standard format.
        /// Uses MessageBox.Show overload without parent window.
        /// </summary>
        /// <param name="strMsg"> The error message </param>
        public static void ShowErrorMsg(string strMsg)
        {
            DialogResult result = MessageBox.Show(strMsg, SSConstants.c_strAppTitleWithError,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows error message in standard format.
        /// </summary>
        /// <param name="Owner"> The owner of the message box </param>
        /// <param name="strMsg"> The error message </param>
        public static void ShowErrorMsg(IWin32Window Owner, string strMsg)
        {
            DialogResult result = MessageBox.Show(Owner, strMsg, SSConstants.c_strAppTitleWithError,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Gets reference to SSAddInSettings (a singleton object).
        /// </summary>
        /// <returns> The addin settings object </returns>
        public static SSAddInSettings GetAddInSettings()
        {
            return Globals.SSAddIn.objAddInSettings;
        }

        /// <param name="obj">Object to set to null reference</param>
        public static void FinalReleaseComObject(object obj)
        {
            try
            {
                // Check for NULL object reference, for safty.
                if (obj == null)
                    return;

                // This sets the RCW's reference count to zero, so any other managed variable that
                // still points to the same COM object becomes unusable, not only the one passed
                // here.
                Marshal.FinalReleaseComObject(obj);
                // Every time a reference to com object should be released
                // the recipt of this functions should set the object to null.
                obj = null;
            }
            catch (Exception ex)
            {
                // Clearing obj only clears this method's parameter. Callers must set their own
                // variable to null after the call.
                obj = null;
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // The finally block also runs after the early return for a null argument, so every
                // call forces a full collection.
                GC.Collect();
            }
        }

        /// <summary>
        /// Gets the current BrivaRel version number.
        /// </summary>
        public static string GetSSAddInVersion()
        {
            // This is the assembly version, not the file version.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Gets a list of referenced assemblies.
        /// </summary>
        public static IEnumerable<ReferencedAssemblyInfo> GetReferencesAssemblies(Type assemblyType)
        {
            List<ReferencedAssemblyInfo> lstReferencedAssemblies = new List<ReferencedAssemblyInfo>();

            try
            {
                // So basically we need to refer to a type from this project which already has the references we want.
                foreach (AssemblyName assemblyName in assemblyType.Assembly.GetReferencedAssemblies().ToList())
                {
                    // A reference that cannot be loaded throws and ends the loop. The catch then
                    // returns only the entries collected before it.
                    string assemblyLocation = Assembly.ReflectionOnlyLoad(assemblyName.FullName).Location;

                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assemblyLocation);

                    lstReferencedAssemblies.Add(new ReferencedAssemblyInfo() { Name = fileVersionInfo.OriginalFilename, Location = assemblyLocation, Version = assemblyName.Version.ToString(), FileVersion = fileVersionInfo.FileVersion });
                }

                return lstReferencedAssemblies;
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
                return lstReferencedAssemblies;
            }
        }

        /// <summary>
        /// Returns a description of the BrivaRel environment as a string.
        /// </summary>
        /// <returns> BrivaRel environment details </returns>
        public static string GetSystemInfo()
        {
            
            string machineRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\EXCEL.EXE";
            string machineWOW3264RegistryPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\EXCEL.EXE";
            // GetValue("", "") reads the key's default value, which is the EXE path, and yields ""
            // when it is unset. The ?. handles a missing key.
            string strExcelPath = Registry.LocalMachine.OpenSubKey(machineRegistryPath)?.GetValue("", "")?.ToString();
            string strExcelVersion = "";

            if (string.IsNullOrEmpty(strExcelPath))
            {
                // Falls back to the 32-bit registration view. If neither path is found, or the
                // file does not exist, the Excel version stays empty.
                strExcelPath = Registry.LocalMachine.OpenSubKey(machineWOW3264RegistryPath)?.GetValue("", "")?.ToString();
            }

            if (!string.IsNullOrEmpty(strExcelPath))
            {
                if (File.Exists(strExcelPath))
                {
                    strExcelVersion = FileVersionInfo.GetVersionInfo(strExcelPath).FileVersion;
                }
            }

            string registryPathOfCurrentVersion = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            string strWinProductName = Registry.LocalMachine.OpenSubKey(registryPathOfCurrentVersion)?.GetValue("ProductName", "")?.ToString();
            string strWinCurrentBuildNbr = Registry.LocalMachine.OpenSubKey(registryPathOfCurrentVersion)?.GetValue("CurrentBuildNumber", "")?.ToString();
            string strWinCurrentType = Registry.LocalMachine.OpenSubKey(registryPathOfCurrentVersion)?.GetValue("CurrentType", "")?.ToString();
            string strWinCurrentVersion = Registry.LocalMachine.OpenSubKey(registryPathOfCurrentVersion)?.GetValue("CurrentVersion", "")?.ToString();
            string strOperatingSystemBits = Registry.LocalMachine.OpenSubKey(registryPathOfCurrentVersion)?.GetValue("PROCESSOR_ARCHITECTURE", "")?.ToString() == @"64 bit" ? @"64 bit" : @"32 bit";
            string strReferencedAssembliesInfo = "";

            // Passing the add-in's type means the references listed are those of the add-in
            // assembly.
            foreach (var assembly in GetReferencesAssemblies(Globals.SSAddIn.GetType()).ToList())
            {
                strReferencedAssembliesInfo += "Assembly name: " + assembly.Name + Environment.NewLine
                    + "Version: " + assembly.Version + Environment.NewLine
                    + "File version: " + assembly.FileVersion + Environment.NewLine
                    + "Location: " + assembly.Location + Environment.NewLine
                    + Environment.NewLine;
            }

            return "BrivaRel environment details" + Environment.NewLine
                + "Installed BrivaRel version: " + AddinUtilities.GetSSAddInVersion() + "\r\n"
                + (Globals.SSAddIn.InstallerType == InstallerType.PerMachine ? "Installer build type: RELEASE" : "Installer build type: DEBUG")
                + "\r\n---------------------------------------------" + Environment.NewLine
                + "Installed Excel version: " + strExcelVersion + "\r\n"
                + (Environment.Is64BitProcess ? "Running on: Excel 64 bit" : "Running on: Excel 32 bit")
                + "\r\n---------------------------------------------" + Environment.NewLine
                + strWinProductName + "\r\n"
                + strWinCurrentBuildNbr + "\r\n"
                + strWinCurrentType + " "
                + strWinCurrentVersion + "\r\n"
                + strOperatingSystemBits + Environment.NewLine
                + Environment.NewLine
                + "Referenced assemblies:" + Environment.NewLine
                + strReferencedAssembliesInfo
                ;
        }

        /// <summary>
        /// Returns true if Excel application is the one that currently has focus 
        /// in the OS.
        /// </summary>
        public static bool IsExcelApplicationInFocus()
        {
            IntPtr activeWindow = NativeMethods.GetActiveWindow();
            // Application.Hwnd is an int, so the window handle is compared as a 32-bit value.
            if (activeWindow.ToInt32() == Globals.SSAddIn.Application.Hwnd)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests whether the specified number is odd.
        /// </summary>
        /// <param name="value"> The value to test </param>
        /// <returns> True if the specified number is odd, otherwise false.</returns>
        public static bool IsOdd(int value)
        {
            // Negative odd numbers also count: -3 % 2 is -1, which is not 0, so the result is
            // true.
            return value % 2 != 0;
        }

        /// <summary>
        /// Returns the available word representation of a number.
        /// </summary>
        /// <param name="value"> The value to test </param>
        /// <returns> Word of a number </returns>
        public static string NumberToWord(Int32 value)
        {
            var sNames = new string[] { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", 
            "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen", "Twenty" };

            // Only 0 to 20 have words. For example, 7 gives "Seven", while 21 or -1 gives "invalid
            // number".
            if ((value >= 0) && (value <= 20))
                return sNames[value];

            return "invalid number";
        }

        /// <summary>
        /// Switches AutoSave off for the workbook and attaches an event handler to the 
        /// AutoSave switch. The event handler will set the AutoSave switch to off 
        /// each time user switches it to on.
        /// </summary>
        /// <param name="wb"> The workbook </param>
        public static void AttachAutoSaveSwitchAutoOff(Workbook wb)
        {
            ((dynamic)wb).AutoSaveOn = false;
            // Handlers are tracked per Excel main window handle, so each window is subscribed only
            // once. The handler keeps the workbook from the first call for this window. Later
            // calls for the same window only switch AutoSave off once.
            IntPtr hWnd = new IntPtr(Globals.SSAddIn.Application.Hwnd);

            if (!Globals.SSAddIn.lstAutoSaveSwitchAttached.Contains(hWnd))
            {
                AutomationElement aeMainWindow = AutomationElement.FromHandle(hWnd);

                // The condition filters the tree view. GetFirstChild therefore skips non-matching
                // elements and returns the first element below the main window with this
                // AutomationId, not just a direct child.
                AutomationElement focusedElement = new TreeWalker(new PropertyCondition(AutomationElement.AutomationIdProperty,
                    "AutoSaveSwitch")).GetFirstChild(aeMainWindow);

                // The handle is not recorded when the switch is missing, so the next call searches
                // again.
                if (focusedElement == null)
                    return;

                // UI Automation raises this event on its own thread. Any exception, including a
                // failed late-bound AutoSaveOn access, is swallowed so it cannot escape on that
                // thread.
                AutomationPropertyChangedEventHandler aehAutoSaveSwitch = (src, e) =>
                {
                    try
                    {
                        // The event fires on any Name change of the switch, so the workbook's real
                        // AutoSaveOn state is checked before acting.
                        if (wb != null && ((dynamic)wb).AutoSaveOn == true)
                        {
                            NativeWindow ownerWindow = ExcelWorkbookUtilities.GetExcelWindow();
                            // The warning is modal, so AutoSave is switched back off only after
                            // the user closes it.
                            AddinUtilities.ShowWarningMsg(ownerWindow, SSConstants.c_strSwitchingOnAutoSaveNotSupported);
                            ((dynamic)wb).AutoSaveOn = false;
                            // Do not forget to release the reference to this window -
                            // otherwise the dialog will be visible even if Excel closed.
                            ownerWindow.ReleaseHandle();
                        }
                    }
                    catch
                    {

                    }
                };

                // Starts listening to button switches - as in clicks. When switched 
                // autosave will be turned off.
                Automation.AddAutomationPropertyChangedEventHandler(focusedElement, TreeScope.Element, aehAutoSaveSwitch,
                    AutomationProperty.LookupById(AutomationElementIdentifiers.NameProperty.Id));

                // The window is recorded only after the handler is added, so a failure while
                // subscribing leaves it eligible for another attempt.
                Globals.SSAddIn.lstAutoSaveSwitchAttached.Add(hWnd);
            }
        }

        /// <summary>
        /// Creates a new LinkLabel instance, initializes some basic properties 
        /// and return it to caller. 
        /// </summary>
        /// <param name="textToDisplay"> Text to display </param>
        /// <param name="fontFamilyName"> Font family name </param>
        /// <param name="emSizeOfFont"> Em size of font </param>
        /// <param name="autoSize"> Auto size </param>
        /// <returns> A new LinkLabel instance. </returns>
        public static LinkLabel CreateLinkLabel(string textToDisplay, string fontFamilyName, float emSizeOfFont, bool autoSize)
        {
            LinkLabel llDoubleClickInstructions = new LinkLabel()
            {
                Text = textToDisplay,
                LinkColor = System.Drawing.Color.SteelBlue,
                DisabledLinkColor = System.Drawing.Color.SteelBlue,
                ActiveLinkColor = System.Drawing.Color.SteelBlue,
                VisitedLinkColor = System.Drawing.Color.SteelBlue,
                Font = new System.Drawing.Font(fontFamilyName, emSizeOfFont),
                AutoSize = autoSize
            };

            return llDoubleClickInstructions;
        }

        #endregion Methods
    }
}
