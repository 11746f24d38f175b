/*
 * Reports a trial user's progress through the activation funnel, sending each step at most once.
 * TrackFunnelStep is the only entry point, and it returns at once unless the license is a valid
 * trial. For a user who has not yet recorded step 30 but already has a default server name longer
 * than 10 characters, it marks every step from 30 to 110 as done and sends nothing. Otherwise it
 * sends the requested step through UsageTracking.TrackAction and sets that step's flag. The flags
 * are held in Globals.SSAddIn.objPersistedApplicationSettings and written to file, so the
 * once-only rule depends on those flags being persisted.
 */
using System.Resources;
using BrivaRel.GarvaNor;
using System.Data.Sql;
using System.Data.SqlClient;
using Microsoft.Data.SqlClient;
using Microsoft.Office.Interop.Excel;


namespace BrivaRel.Utilities
{
    /// <summary>
    /// Holds no state; its only members are the nested enum and a static method.
    /// </summary>
    internal class UsageTrackingUtilities
    {
        /// <summary>
        /// Reports use the member name from ToString, so renaming a member changes the action name
        /// that is sent. The underlying values are the defaults 0 to 10, not the numbers in the
        /// names.
        /// </summary>
        public enum ActivationFunnelSteps
        {
            /// <summary>
            /// Steps 10 and 20 have no case in the switch, so passing either sends nothing, but the
            /// settings file is still saved.
            /// </summary>
            ActivationFunnelStep10_InstallationStarted,
            ActivationFunnelStep20_InstallationFinished,
            ActivationFunnelStep30_AddInStarted,
            ActivationFunnelStep40_DesignerOpened,
            ActivationFunnelStep50_DBConnectionDialogOpened,
            ActivationFunnelStep60_DBConnectionTested,
            ActivationFunnelStep70_DBConnectionSucceeded,
            ActivationFunnelStep80_TableSelected,
            ActivationFunnelStep90_ValueUpdatedInExcel,
            ActivationFunnelStep100_UserClickedSaveToDatabase,
            ActivationFunnelStep110_ChangesSavedToSQLServer,
        }
        /// <summary>
        /// ActionDetails is passed to TrackAction unchanged and defaults to an empty string.
        /// </summary>
        public static void TrackFunnelStep(UsageTrackingUtilities.ActivationFunnelSteps FunnelStep, string ActionDetails = "")
        {
            //Exit the function if this is not a valid trial
            if (Globals.SSAddIn.BrivaRelLicense.IsValidTrial() == false) return;

            //If the user has never been tracked but already has a default connection, mark all steps as tracked
            if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked == false &&
                Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection.SQLServerName != "" &&
                Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection.SQLServerName.Length > 10)
            {
                //This is a case for setting the default settings to true
                //to avoid tracking unnecessary activity
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked = true;
                // This block runs only while step 30 is unflagged, so it can fire at most once. A
                // 9-character name such as "localhost" does not trigger it, while an 11-character
                // name does.
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep40Tracked = true;
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep50Tracked = true;
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep60Tracked = true;
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep70Tracked = true;
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep80Tracked = true;
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep90Tracked = true;
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep100Tracked = true;
                Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep110Tracked = true;

                // The save happens here because this path returns before the save at the end of
                // the method.
                Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
                // The requested step is not sent on this path, so such a user never reports step
                // 30.
                return;
            }

            // Each case follows the same order: return if already flagged, send the step, then set
            // the flag. If TrackAction throws, the flag stays unset and nothing is saved, so a
            // later call tries that step again.
            switch (FunnelStep)
            {
                case ActivationFunnelSteps.ActivationFunnelStep30_AddInStarted:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    // The flag is set only in memory here; it is written to file by the single
                    // save after the switch.
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep40_DesignerOpened:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep40Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep40Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep50_DBConnectionDialogOpened:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep50Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep50Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep60_DBConnectionTested:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep60Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep60Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep70_DBConnectionSucceeded:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep70Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep70Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep80_TableSelected:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep80Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep80Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep90_ValueUpdatedInExcel:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep90Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep90Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep100_UserClickedSaveToDatabase:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep100Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep100Tracked = true;

                    break;
                case ActivationFunnelSteps.ActivationFunnelStep110_ChangesSavedToSQLServer:
                    //track only once
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep110Tracked) return;

                    //do track it!
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep110Tracked = true;

                    break;
                // Steps with no case, which are steps 10 and 20, fall through to the save without
                // tracking anything.
                default:
                    break;
            }
            
            // This save is reached after each newly sent step and after the default case. The
            // early return for an already-flagged step skips it.
            Globals.SSAddIn.objPersistedApplicationSettings.SaveAppSettingsToFile();
        }
    }
}
