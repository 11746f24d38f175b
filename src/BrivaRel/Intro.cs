/*
 * Runs the add-in's first-use introduction and keeps a shared list of callbacks that fire when the
 * main Excel window moves or resizes. The first registered callback installs a WinEvent hook
 * limited to this process and the window's UI thread. Removing the last callback, or clearing them
 * all, uninstalls the hook. WinEventCallback narrows the raw events to location changes of that
 * window itself and then invokes every registered callback. The intro part shows the welcome and
 * design-mode dialogs owned by the Excel window, keeps the open dialogs in fields on
 * Globals.SSAddIn, and saves the shown/hidden flags after each change.
 */
using BrivaRel.Services.GlobalEvents;
using BrivaRel.GarvaNor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BrivaRel
{
    public static class Intro
    {
        /// <summary>
        /// Picks the branch ShowDialog takes; the Welcome branch can chain on into the
        /// ClickDesignMode branch.
        /// </summary>
        public enum IntroDialog
        {
            Welcome, ClickDesignMode
        }

        /// <summary>
        /// Handle returned when the hook is installed and later passed to WinEventUnhook; it only
        /// refers to a live hook while locationChangeCallbacks is non-empty.
        /// </summary>
        private static IntPtr hWinEventHook;
        /// <summary>
        /// Kept in a static field and held by GCSafetyHandle so the garbage collector cannot
        /// reclaim the delegate while native code still holds a pointer to it.
        /// </summary>
        private static NativeMethods.WinEventDelegate winEventDelegate;
        private static GCHandle GCSafetyHandle;
        /// <summary>
        /// Captured once, when the hook is installed, and compared against every event's window
        /// handle in WinEventCallback.
        /// </summary>
        private static IntPtr excelHwnd;
        /// <summary>
        /// Set by ResetIntroToShowAgain when the welcome screen was shown before, so the Welcome
        /// step shows the welcome-back dialog instead of the first-time one.
        /// </summary>
        private static bool isReset = false;

        /// <summary>
        /// The callback count drives the hook's lifetime: going from 0 to 1 installs it, and going
        /// from 1 to 0 removes it. The same action can be added twice, in which case it fires twice
        /// and needs two removals.
        /// </summary>
        private static List<Action> locationChangeCallbacks = new List<Action>();


        private static void HookLocationChangeEvent()
        {
            winEventDelegate = new NativeMethods.WinEventDelegate(WinEventCallback);
            GCSafetyHandle = GCHandle.Alloc(winEventDelegate);

            // The thread id, together with the process id below, limits the hook to events raised
            // by the thread that owns the Excel window.
            uint ExcelthreadID = NativeMethods.GetWindowThread(new System.IntPtr(Globals.SSAddIn.Application.Hwnd));
            excelHwnd = new System.IntPtr(Globals.SSAddIn.Application.Hwnd);

            hWinEventHook = NativeMethods.WinEventHookOne(
                NativeMethods.SWEH_Events.EVENT_OBJECT_LOCATIONCHANGE,
                winEventDelegate, 
                (uint)Process.GetCurrentProcess().Id, 
                ExcelthreadID);
        }

        private static void UnHookLocationChangeEvent()
        {
            // GCHandle.Free throws InvalidOperationException on a handle that is not allocated,
            // which happens when RemoveAllLocationChangeCallbacks runs while no hook was
            // installed.
            if (GCSafetyHandle.IsAllocated)
            {
                GCSafetyHandle.Free();
            }

            bool unhook = NativeMethods.WinEventUnhook(hWinEventHook);
        }

        /// <summary>
        /// Drops events for other windows and for objects inside the window, such as child
        /// controls. Only events about the window object itself run the callbacks, synchronously
        /// and in list order, so one slow callback delays the rest.
        /// </summary>
        private static void WinEventCallback(IntPtr hWinEventHook, NativeMethods.SWEH_Events eventType, IntPtr hWnd, NativeMethods.SWEH_ObjectId idObject, long idChild, uint dwEventThread, uint dwmsEventTime)
        {
            if (hWnd == excelHwnd && eventType == NativeMethods.SWEH_Events.EVENT_OBJECT_LOCATIONCHANGE)
            {
                if ((long)idObject == NativeMethods.SWEH_CHILDID_SELF)
                {
                    // Callbacks must not add or remove location-change callbacks while they run,
                    // because List enumeration throws once the list is modified.
                    foreach (Action A in locationChangeCallbacks)
                    {
                        A.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Appends the action and installs the hook only on the change from zero callbacks to one.
        /// Exceptions are logged through HandleError and are not passed on to the caller.
        /// </summary>
        public static void AddLocationChangeCallback(Action action)
        {
            try
            {
                locationChangeCallbacks.Add(action);

                if (locationChangeCallbacks.Count == 1)
                {
                    HookLocationChangeEvent();
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Actions that are not in the list are ignored. Count is checked before Remove, so a count
        /// of 1 means the list is about to become empty, and the hook is removed first.
        /// </summary>
        public static void RemoveLocationChangeCallback(Action action)
        {
            try
            {
                if (locationChangeCallbacks.Contains(action))
                {
                    if (locationChangeCallbacks.Count == 1)
                    {
                        UnHookLocationChangeEvent();
                    }

                    bool removed = locationChangeCallbacks.Remove(action);
                }
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Unhooks without checking the count and then empties the list.
        /// </summary>
        public static void RemoveAllLocationChangeCallbacks()
        {
            try
            {
                UnHookLocationChangeEvent();
                locationChangeCallbacks.Clear();
            }
            catch (Exception ex)
            {
                AddinUtilities.HandleError(ex.ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }










        /// <summary>
        /// Starts the intro at the ClickDesignMode step, not at Welcome.
        /// </summary>
        public static void ShowIntro()
        {
            ShowDialog(IntroDialog.ClickDesignMode);

        }

        private static void ShowDialog(IntroDialog dlg)
        {
            bool DontShowAgain;

            switch (dlg)
            {
                case IntroDialog.Welcome:
                    {
                        if (isReset)
                        {
                            // The dialog is shown modally with the Excel window as its owner.
                            // ReleaseHandle then detaches the NativeWindow wrapper from that
                            // handle, and DontShowAgain is read before Dispose.
                            dlgIntro00WelcomeBack objdlgIntro00WelcomeBack = new dlgIntro00WelcomeBack();
                            NativeWindow objExcelWindow1 = ExcelWorkbookUtilities.GetExcelWindow();
                            DialogResult result = objdlgIntro00WelcomeBack.ShowDialog(objExcelWindow1);
                            objExcelWindow1.ReleaseHandle();
                            DontShowAgain = objdlgIntro00WelcomeBack.DontShowAgain;
                            objdlgIntro00WelcomeBack.Dispose();
                        }
                        else
                        {
                            dlgIntro00Welcome objdlgIntro00Welcome = new dlgIntro00Welcome();
                            NativeWindow objExcelWindow1 = ExcelWorkbookUtilities.GetExcelWindow();
                            DialogResult result = objdlgIntro00Welcome.ShowDialog(objExcelWindow1);
                            objExcelWindow1.ReleaseHandle();
                            DontShowAgain = objdlgIntro00Welcome.DontShowAgain;
                            objdlgIntro00Welcome.Dispose();
                        }

                        // The welcome flag is recorded and saved whichever choice the user made,
                        // before DontShowAgain is acted on.
                        Globals.SSAddIn.objPersistedApplicationSettings.IntroWelcomeScreenShown = true;
                        Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

                        // Choosing "don't show again" ends the whole intro: HideIntro marks every
                        // step as shown and turns off showing the intro at startup.
                        if (DontShowAgain)
                        {
                            HideIntro();
                        }
                        else
                        {
                            Globals.Ribbons.BrivaRelRibbon.ActivateBrivaRelTab();
                            // Invalidate makes the ribbon query its control states again so it
                            // shows the activated tab's current state.
                            Globals.Ribbons.BrivaRelRibbon.RibbonUI.Invalidate();

                            SSWorkbook objWorkbook = SSWorkbookUtilities.GetActiveSSWorkbook(Globals.SSAddIn.Application.ActiveWorkbook);

                            // If the active workbook is already in design mode, the
                            // click-design-mode prompt is skipped and the progress panel opens in
                            // designer mode. A null workbook, or one in any other mode, goes on to
                            // the ClickDesignMode step.
                            if (objWorkbook != null && objWorkbook.objDocumentUserMode == SSDocumentMode.DesignMode)
                            {
                                // Reuses an open progress panel so that repeated calls do not
                                // stack a second one.
                                if (Globals.SSAddIn.objdlgIntroProgressExpanded == null || Globals.SSAddIn.objdlgIntroProgressExpanded.IsDisposed)
                                {
                                    NativeWindow objExcelWindow1 = ExcelWorkbookUtilities.GetExcelWindow();
                                    Globals.SSAddIn.objdlgIntroProgressExpanded = new dlgIntro00ProgressExpanded();
                                    Globals.SSAddIn.objdlgIntroProgressExpanded.Show(objExcelWindow1);
                                    Globals.SSAddIn.objdlgIntroProgressMinimized = new dlgIntro00ProgressMinimized();

                                    Globals.SSAddIn.objdlgIntroProgressMinimized.IsDesignerMode = true;
                                    Globals.SSAddIn.objdlgIntroProgressExpanded.IsDesignerMode = true;
                                    // Both panels are flagged as designer mode before
                                    // DesignerModeClicked runs, so the expanded panel moves ahead
                                    // as though the user had clicked design mode.
                                    Globals.SSAddIn.objdlgIntroProgressExpanded.DesignerModeClicked();

                                    objExcelWindow1.ReleaseHandle();
                                }
                            }
                            else
                            {
                                ShowDialog(IntroDialog.ClickDesignMode);
                            }
                        }
                    }
                    break;

                case IntroDialog.ClickDesignMode:
                    {
                        NativeWindow objExcelWindow = ExcelWorkbookUtilities.GetExcelWindow();

                        // Each dialog is created only if it is missing or disposed, so calling
                        // this again leaves open windows as they are. The minimized panel is
                        // created here but not shown.
                        if (Globals.SSAddIn.objdlgIntroProgressExpanded == null || Globals.SSAddIn.objdlgIntroProgressExpanded.IsDisposed)
                        {
                            Globals.SSAddIn.objdlgIntroProgressExpanded = new dlgIntro00ProgressExpanded();
                            Globals.SSAddIn.objdlgIntroProgressExpanded.Show(objExcelWindow);
                            Globals.SSAddIn.objdlgIntroProgressMinimized = new dlgIntro00ProgressMinimized();
                        }

                        if (Globals.SSAddIn.objdlgClickDesignMode == null || Globals.SSAddIn.objdlgClickDesignMode.IsDisposed)
                        {
                            Globals.SSAddIn.objdlgClickDesignMode = new dlgIntro01ClickDesignMode();
                            Globals.SSAddIn.objdlgClickDesignMode.Show(objExcelWindow);
                        }

                        objExcelWindow.ReleaseHandle();
                    }
                    break;
            }

        }

        /// <summary>
        /// isReset is set only when the welcome screen had been shown, so the next Welcome step
        /// greets a returning user. Then all step flags are cleared, startup display is turned back
        /// on, and the settings are saved once.
        /// </summary>
        public static void ResetIntroToShowAgain()
        {
            if (Globals.SSAddIn.objPersistedApplicationSettings.IntroWelcomeScreenShown)
            {
                isReset = true;
            }

            SetAllIntroDialogsShown(false);
            Globals.SSAddIn.objPersistedApplicationSettings.ShowIntroDuringStartup = true;
            Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

        }

        /// <summary>
        /// The flags are saved before any dialog is closed. Each intro dialog that is still open is
        /// closed, and null or disposed ones are skipped.
        /// </summary>
        public static void HideIntro()
        {
            SetAllIntroDialogsShown(true);
            Globals.SSAddIn.objPersistedApplicationSettings.ShowIntroDuringStartup = false;
            Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();

            if (Globals.SSAddIn.objdlgClickDesignMode != null)
            {
                if (!Globals.SSAddIn.objdlgClickDesignMode.IsDisposed)
                {
                    Globals.SSAddIn.objdlgClickDesignMode.CloseDialog();
                }
            }

            if (Globals.SSAddIn.objdlgSelectTable != null)
            {
                if (!Globals.SSAddIn.objdlgSelectTable.IsDisposed)
                {
                    Globals.SSAddIn.objdlgSelectTable.CloseDialog();
                }
            }

            if (Globals.SSAddIn.objdlgUpdateFirstValue != null)
            {
                if (!Globals.SSAddIn.objdlgUpdateFirstValue.IsDisposed)
                {
                    Globals.SSAddIn.objdlgUpdateFirstValue.CloseDialog();
                }
            }

            if (Globals.SSAddIn.objdlgDataUpdated != null)
            {
                if (!Globals.SSAddIn.objdlgDataUpdated.IsDisposed)
                {
                    Globals.SSAddIn.objdlgDataUpdated.CloseDialog();
                }
            }

            if (Globals.SSAddIn.objdlgDropDownLists != null)
            {
                if (!Globals.SSAddIn.objdlgDropDownLists.IsDisposed)
                {
                    Globals.SSAddIn.objdlgDropDownLists.CloseDialog();
                }
            }


        }

        /// <summary>
        /// Sets all twelve per-step intro flags to the same value without saving; callers save
        /// afterwards.
        /// </summary>
        private static void SetAllIntroDialogsShown(bool shown)
        {
            Globals.SSAddIn.objPersistedApplicationSettings.IntroWelcomeScreenShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroDBConnectionShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroSelectTableShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroValueChangedShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroSavedToDBShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroSwitchTrialShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroInsertDeleteShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroColumnsTabClickedShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroDropDownListsShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroPivotTabClickedShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroShareShown = shown;
            Globals.SSAddIn.objPersistedApplicationSettings.IntroPreviewInfoShown = shown;


        }



    }
}
