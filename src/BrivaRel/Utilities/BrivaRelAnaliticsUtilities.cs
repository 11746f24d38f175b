/*
 * Records usage and activation-funnel events by posting JSON to the Keen events API, and also
 * provides a tracker that does nothing. TrackFunnelStep uses flags in the persisted application
 * settings so that each funnel step is sent at most once, and it passes the steps it keeps to
 * UsageTracking.TrackAction. KeenUsageTracking fills a BrivaRelKeenData object, serializes it and
 * posts it without waiting for the reply. The Keen, KeenAddOn and KeenInput classes make up the
 * nested addon block of that payload. NoUsageTracking implements the same interface and ignores
 * every call.
 */
using System;
using BrivaRel.GarvaNor;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using BrivaRel.Services.Tracking;

namespace BrivaRel.Utilities
{
    internal class UsageTrackingUtilities
    {
        /// <summary>
        /// The step names are numbered in tens. Only steps 30 through 110 have a persisted flag and
        /// a case in TrackFunnelStep, so steps 10 and 20 are never sent from there.
        /// </summary>
        public enum ActivationFunnelSteps
        {
            ActivationFunnelStep10_InstallationStarted         ,
            ActivationFunnelStep20_InstallationFinished        ,
            ActivationFunnelStep30_AddInStarted                ,
            ActivationFunnelStep40_DesignerOpened              ,
            ActivationFunnelStep50_DBConnectionDialogOpened    ,
            ActivationFunnelStep60_DBConnectionTested          ,
            ActivationFunnelStep70_DBConnectionSucceeded       ,
            ActivationFunnelStep80_TableSelected               ,
            ActivationFunnelStep90_ValueUpdatedInExcel         ,
            ActivationFunnelStep100_UserClickedSaveToDatabase   ,
            ActivationFunnelStep110_ChangesSavedToSQLServer     ,
        }

        /// <summary>
        /// Sends a funnel step the first time it happens and records that in the persisted
        /// settings. Nothing at all happens unless the trial is valid. ActionDetails defaults to an
        /// empty string.
        /// </summary>
        public static void TrackFunnelStep(ActivationFunnelSteps FunnelStep, string ActionDetails="")
        {
            if(!Globals.SSAddIn.BrivaRelLicense.IsValidTrial()) //if trial period is invalid then dont track the status
            {
                return;
            }

            // If step 30 has never been flagged but a default database server name is already set,
            // the install is treated as one configured earlier. Every step flag is set and saved,
            // and the current event is dropped. If the server name is empty, normal tracking
            // continues below.
            if (! Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked) //if the flags are default
            {
                if (Globals.SSAddIn.objPersistedApplicationSettings.DefaultDBConnection.SQLServerName.Length > 0) //if initial DB connection is configured then addin was first time configured before this release.
                {
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked  = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep40Tracked  = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep50Tracked  = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep60Tracked  = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep70Tracked  = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep80Tracked  = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep90Tracked  = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep100Tracked = true;
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep110Tracked = true;

                    PersistedApplicationSettingsExtensions.SaveAppSettingsToFile(Globals.SSAddIn.objPersistedApplicationSettings);
                    return; //dont track this event
                }
            }
            
            //track only first time occurance
            switch (FunnelStep)
            {
                // Every case follows the same pattern. If the flag is already set, it returns
                // early, which also skips the save below. Otherwise it sends the step name, for
                // example "ActivationFunnelStep30_AddInStarted", and then sets the flag. Because
                // the flag is set after the send, an exception from TrackAction leaves it unset.
                case ActivationFunnelSteps.ActivationFunnelStep30_AddInStarted:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep30Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep40_DesignerOpened:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep40Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep40Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep50_DBConnectionDialogOpened:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep50Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep50Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep60_DBConnectionTested:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep60Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep60Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep70_DBConnectionSucceeded:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep70Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep70Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep80_TableSelected:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep80Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep80Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep90_ValueUpdatedInExcel:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep90Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep90Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep100_UserClickedSaveToDatabase:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep100Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep100Tracked = true;
                    break;
                case ActivationFunnelSteps.ActivationFunnelStep110_ChangesSavedToSQLServer:
                    if (Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep110Tracked) return;
                    UsageTracking.TrackAction(FunnelStep.ToString(), ActionDetails);
                    Globals.SSAddIn.objPersistedApplicationSettings.ActivationFunnelStep110Tracked = true;
                    break;
                // Steps 10 and 20 end up here: nothing is sent, but the settings are still saved.
                default:
                    break;
            }

            // Reached only when a flag was newly set or the step has no case. Saving writes the
            // flag to the settings file so the once-only rule holds there.
            PersistedApplicationSettingsExtensions.SaveAppSettingsToFile(Globals.SSAddIn.objPersistedApplicationSettings);
        }

    }
}

namespace BrivaRel.Services.Tracking
{
    using BrivaRel.Utilities;

    /// <summary>
    /// The nested "keen" block of each event. The constructor adds one addon so SendTrackingToKeen
    /// can fill addons[0] directly.
    /// </summary>
    [Serializable]
    class Keen
    {
        public Keen()
        {
            addons = new List<KeenAddOn> { new KeenAddOn() };

        }
        public List<KeenAddOn> addons { get; set; }
    }

    [Serializable]
    class KeenAddOn
    {
        public KeenAddOn()
        {
            
        }
        public string name { get; set; }
        public KeenInput input { get; set; }
        public string output { get; set; }

    }

    /// <summary>
    /// ip holds the name of the event field that carries the address, not an address itself.
    /// SendTrackingToKeen sets it to "ip_address", which matches the property on BrivaRelKeenData.
    /// </summary>
    [Serializable]
    class KeenInput
    {
        public KeenInput()
        {
        }
        public string ip { get; set; }

    }

    /// <summary>
    /// The payload posted for each event. The constructor creates the keen block, so it is never
    /// null when SendTrackingToKeen fills it.
    /// </summary>
    [Serializable]
    class BrivaRelKeenData
    {
        public BrivaRelKeenData()
        {
            keen = new Keen();
        }
        public Keen keen { get; set; }
        public string ip_address { get; set; }
        /// <summary>
        /// SSEventID is new for each event. SSClientID comes from the persisted settings, or stays
        /// Guid.Empty when they are null.
        /// </summary>
        public Guid SSEventID { get; set; } 
        public Guid SSClientID { get; set; }
        public string action { get; set; }
        public string actiondetails { get; set; }
        public string addinversion { get; set; }
        public string excelversion { get; set; }

    }

    /// <summary>
    /// An IUsageTracking that posts to Keen. Both TrackAction overloads send a usage event, and
    /// only for trial licenses.
    /// </summary>
    class KeenUsageTracking :IUsageTracking
    {
        public void TrackAction(string ActionName)
        {
            SendTrackingToKeen(ActionName, "", TrackingType.BrivaRelUsage, true);
        }

        public void TrackAction(string ActionName, string ActionDetails)
        {
            SendTrackingToKeen(ActionName, ActionDetails, TrackingType.BrivaRelUsage, true);
        }

        /// <summary>
        /// Reports an error by sending it as the event's action name, with the Excel and add-in
        /// versions as details, under the error collection. Newlines become "[NewLine]" before the
        /// message is serialized. Any exception, including one raised while reading the versions,
        /// is caught and written to the event log.
        /// </summary>
        public void TrackError(string ErrorMsg)
        {
            try
            {
                //send message without carriage returns
                ErrorMsg = ErrorMsg.Replace(Environment.NewLine, "[NewLine]");

                SendTrackingToKeen(GarvaNor.Serializing.SerializeToString(ErrorMsg), "Excel Version: " + Globals.SSAddIn.ExcelVersion.ToString() + ", SSAddin Version: " + AddinUtilities.GetSSAddInVersion() , TrackingType.BrivaRelError, true);
            }
            catch
            {
                LogHandler.WriteToEventLog("KeenTrackUsage", MethodBase.GetCurrentMethod().Name, "INF");
            }
        }

        /// <summary>
        /// Builds and posts one event. When OnlySendForTrialVersion is true and persisted settings
        /// exist, a non-trial license sends nothing. When the persisted settings are null, the
        /// license check is skipped and the client ID is Guid.Empty. If Guid.Parse rejects the
        /// ClientID, control goes to the catch below, the event is dropped and an event-log entry
        /// is written.
        /// </summary>
        private static void SendTrackingToKeen(string ActionName, string ActionDetails, TrackingType TrackingType, bool OnlySendForTrialVersion)
        {
            try
            {
                Guid SSClientID = Guid.Empty;
                if (Globals.SSAddIn.objPersistedApplicationSettings != null)
                {
                    SSClientID = Guid.Parse(Globals.SSAddIn.objPersistedApplicationSettings.ClientID);

                    if (OnlySendForTrialVersion && ! Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                    {
                        return;
                    }
                }


                BrivaRelKeenData Obj = new BrivaRelKeenData();
                Obj.keen.addons[0].name                    = "domain:ip";
                Obj.keen.addons[0].input                   = new KeenInput { ip = "ip_address" };
                Obj.keen.addons[0].output                  = "continent.name";  

                Obj.ip_address                             = "127.0.0.1";
                Obj.SSEventID                              = Guid.NewGuid();
                Obj.SSClientID                             = SSClientID;
                // Hyphens and double quotes are removed and underscores become spaces. For
                // example, "ActivationFunnelStep30_AddInStarted" is sent as
                // "ActivationFunnelStep30 AddInStarted".
                Obj.action                                 = ActionName.Replace("-", string.Empty).Replace("\"", string.Empty).Replace("_", " "); //no special chars in action name, remove \" to make json parsing easy
                Obj.actiondetails                          = ActionDetails.Replace("-", string.Empty).Replace("\"", string.Empty).Replace("_", " ");  //no special chars in details, remove \" to make json parsing easy
                Obj.addinversion                           = AddinUtilities.GetSSAddInVersion();
                // Appends the process bitness, giving the Excel version followed by " (64)" in a
                // 64-bit process or " (32)" otherwise.
                Obj.excelversion                           = Globals.SSAddIn.ExcelVersion.ToString() +  (Environment.Is64BitProcess ? " (64)" : " (32)");


                string Json       = GarvaNor.Serializing.SerializeToJSONString(Obj);
                string KeenApiKey = GarvaNor.PropertiesStore.Keen_API_Key;
                string KeenProjId = GarvaNor.PropertiesStore.Keen_Project_ID;


                // A new client is made for each event. Its base address ends at the project's
                // events path, so the request URI only needs the collection name.
                HttpClient httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri("https://api.keen.io/3.0/projects/" + KeenProjId + "/events/");
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The API key is sent unchanged as the Authorization header value.
                httpClient.DefaultRequestHeaders.Add("Authorization", KeenApiKey);

                // The collection name is the TrackingType member name, for example
                // .../events/BrivaRelUsage.
                HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, TrackingType.ToString());
                req.Content = new StringContent(Json, Encoding.UTF8, "application/json");

                // The method returns without awaiting the send. The continuation disposes the
                // response (only when the send completed), then the request and the client. A
                // failure after the request is dispatched stays inside this task and never reaches
                // the catch below.
                Task taskSend = httpClient.SendAsync(req).ContinueWith(
                    respTask => { if (respTask.Status == TaskStatus.RanToCompletion) respTask.Result.Dispose(); req.Dispose(); httpClient.Dispose(); return; 
                    });


            }
            catch
            {
                LogHandler.WriteToEventLog("KeenTrackUsage", MethodBase.GetCurrentMethod().Name, "INF");
            }

        }

    }

    /// <summary>
    /// An IUsageTracking that ignores every call.
    /// </summary>
    public class NoUsageTracking : IUsageTracking
    {

        public void TrackAction(string ActionName)
        {
            ; //do nothing
        }

        public void TrackAction(string ActionName, string ActionDetails)
        {
            ; //do nothing
        }

        public void TrackError(string ErrorMsg)
        {
            ; //do nothing
        }

    }

}
