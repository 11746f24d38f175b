/*
 * Runs the first-run introduction inside the Excel window. ShowIntro records the welcome screen as
 * shown, saves the settings, brings the add-in's ribbon tab forward and then opens the modal
 * Welcome1 dialog. After that dialog closes, ShowDialog calls itself to open the modeless
 * design-mode prompt. ResetIntroToShowAgain clears the per-step shown flags and saves them, so
 * those intro prompts can appear again.
 */
using System.Windows.Forms;

namespace BrivaRel;

public static class Intro
{
	/// <summary>
	/// ShowDialog handles only Welcome1 and ClickDesignMode; passing Welcome2 makes it return
	/// without showing anything.
	/// </summary>
	public enum IntroDialog
	{
		Welcome1,
		Welcome2,
		ClickDesignMode
	}

	public static void ShowIntro()
	{
		// The flag is set and saved before the modal dialog blocks, so it is already recorded
		// while the dialog is open.
		Globals.SSAddIn.objPersistedApplicationSettings.IntroWelcomeScreenShown = true;
		Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
		Globals.Ribbons.BrivaRelRibbon.ActivateBrivaRelTab();
		Globals.Ribbons.BrivaRelRibbon.RibbonUI.Invalidate();
		Globals.Ribbons.BrivaRelRibbon.SetupSSRibbonForDesignerOrEditorLicense();
		ShowDialog(IntroDialog.Welcome1);
	}

	/// <summary>
	/// Only the listed step flags are cleared, and the settings are written to file once at the
	/// end; ShowIntroDuringStartup is left unchanged.
	/// </summary>
	public static void ResetIntroToShowAgain()
	{
		Globals.SSAddIn.objPersistedApplicationSettings.IntroWelcomeScreenShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroDBConnectionShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroSelectTableShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroSwitchTrialShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroTableLoadedShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroValueChangedShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroPreviewInfoShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroColumnsTabClickedShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroPivotTabClickedShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.IntroShareShown = false;
		Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
	}

	private static void ShowDialog(IntroDialog dlg)
	{
		if (dlg == IntroDialog.Welcome1)
		{
			dlgWelcome1 welcomeDialog = new dlgWelcome1();
			// The Excel main window is wrapped so it can own the modal dialog. ReleaseHandle
			// afterwards detaches the wrapper without closing the window.
			NativeWindow excelWindow = ExcelWorkbookUtilities.GetExcelWindow();
			welcomeDialog.ShowDialog(excelWindow);
			excelWindow.ReleaseHandle();
			// DontShowAgain is read before Dispose because it lives on the dialog instance.
			if (welcomeDialog.DontShowAgain)
			{
				Globals.SSAddIn.objPersistedApplicationSettings.ShowIntroDuringStartup = false;
			}
			welcomeDialog.Dispose();
			Globals.SSAddIn.objPersistedApplicationSettings.IntroWelcomeScreenShown = true;
			Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
			// ShowDialog on the form is modal, so this recursive call runs only after the welcome
			// dialog has closed, which chains the second step.
			ShowDialog(IntroDialog.ClickDesignMode);
		}
		else
		{
			if (dlg != IntroDialog.ClickDesignMode)
			{
				return;
			}
			Globals.Ribbons.BrivaRelRibbon.RibbonUI.ActivateTab("tabBrivaRel");
			NativeWindow excelWindow2 = ExcelWorkbookUtilities.GetExcelWindow();
			// Show is modeless and returns at once; the form is stored on the add-in object so it
			// stays reachable after this method ends.
			Globals.SSAddIn.objdlgClickDesignMode = new dlgIntro1();
			Globals.SSAddIn.objdlgClickDesignMode.Show(excelWindow2);
			excelWindow2.ReleaseHandle();
		}
	}
}
