/*
 * Sends usage actions and errors as JSON events to the Keen events API by HTTP POST, and does not
 * wait for the reply. Both TrackAction overloads and TrackError pass their data to
 * SendTrackingToKeen. That method reads the client ID and trial flag from the add-in's global
 * settings, fills a BrivaRelKeenData object, serializes it and posts it to a collection named
 * after the TrackingType value. The small classes below set the payload's shape, so that the
 * ip_to_geo add-on reads ip_address and writes ip_geo_info. Exceptions raised while the request is
 * built or started are caught and written to the event log as a warning.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using BrivaRel.GarvaNor;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BrivaRel.Services.Tracking
{
    /// <summary>
    /// V1.0.0. Tracking user action by using Keen.io service.
    /// </summary>
    internal class KeenUsageTracking : IUsageTracking
    {
        public void TrackAction(string ActionName)
        {
            // Details are empty, and false means the event is sent whatever the license type.
            SendTrackingToKeen(ActionName, "", TrackingType.BrivaRelAction, false);
        }

        public void TrackAction(string ActionName,string ActionDetails)
        {
                SendTrackingToKeen(ActionName, ActionDetails, TrackingType.BrivaRelAction, false);
        }

        public void TrackError(string ErrorMsg)
        {
            try
            {
                // Each newline becomes the REMOVEDNEWLINE marker before serialization. The details
                // part carries the Excel and add-in versions, for example "BrivaRel in Excel16 / "
                // followed by the add-in version.
                ErrorMsg = ErrorMsg.Replace(Environment.NewLine, "REMOVEDNEWLINE");
                SendTrackingToKeen(Serializing.SerializeToString(ErrorMsg), "BrivaRel in Excel" + Globals.SSAddIn.ExcelVersion.ToString() + " / " + AddinUtilities.GetSSAddInVersion(), TrackingType.BrivaRelError, false);
            }
            catch
            {
                //Exceptions here aren't important
                LogHandler.WriteToEventLog("Keen Tracking Failed", "Error Tracking", "Warning");
            }
        }

        /// <summary>
        /// Uses HTTP POST to send data to Keen.io
        /// </summary>
        /// <param name="ActionName"></param>
        /// <param name="ActionDetails"></param>
        /// <param name="TrackingType"></param>
        /// <param name="OnlySendForTrialVersion"></param>
        private static void SendTrackingToKeen(string ActionName, string ActionDetails, TrackingType TrackingType, bool OnlySendForTrialVersion)
        {
            // The catch also covers Guid.Parse throwing on a malformed ClientID, and a null
            // ActionName or ActionDetails failing at the Replace calls.
            try
            {
                // When no persisted settings exist, this default is kept and the trial check is
                // skipped, so the event is still sent.
                Guid objGUID = Guid.Empty;

                // V1.0.0. Only send data for a trial license if requested
                if (Globals.SSAddIn.objPersistedApplicationSettings != null)
                {
                    objGUID = Guid.Parse(Globals.SSAddIn.objPersistedApplicationSettings.ClientID);
                    if (OnlySendForTrialVersion)
                    {
                        if (!Globals.SSAddIn.objAddInSettings.IsTrialLicense)
                            return;
                    }
                }

                // The Keen constructor creates exactly one add-on entry, so index 0 exists here.
                BrivaRelKeenData objKeenData = new BrivaRelKeenData();
                objKeenData.keen.addons[0].name = "keen:ip_to_geo";
                // The add-on's input names the payload field to read; it must match the ip_address
                // property set below.
                objKeenData.keen.addons[0].input = new KeenInput() { ip = "ip_address" };
                objKeenData.keen.addons[0].output = "ip_geo_info";
                objKeenData.ip_address = "0.0.0.0"; // Dummy value as required
                objKeenData.SSEventID = Guid.NewGuid();
                objKeenData.SSClientID = objGUID;
                // Quotes are removed and newlines become LINEBREAK, so Open "Book1" is sent as
                // Open Book1.
                objKeenData.action = ActionName.Replace("\"", string.Empty).Replace("'", string.Empty).Replace(Environment.NewLine, "LINEBREAK");
                objKeenData.actiondetails = ActionDetails.Replace("\"", string.Empty).Replace("'", string.Empty).Replace(Environment.NewLine, "LINEBREAK");
                objKeenData.addinversion = AddinUtilities.GetSSAddInVersion();
                // Gives, for example, "16 64bit", from the Excel version and the bitness of the
                // process.
                objKeenData.excelversion = Globals.SSAddIn.ExcelVersion.ToString() + (Environment.Is64BitProcess ? " 64bit" : " 32bit");


                // Serialize our concrete class into a JSON String

                var stringPayload = Serializing.SerializeToJSONString(objKeenData);

                string API_Key = PropertiesStore.Keen_API_Key;
                string ProjectID = PropertiesStore.Keen_Project_ID;

                var httpClient = new HttpClient();
                // The trailing slash matters: the relative URI at the next request is then
                // appended, giving .../projects/{ProjectID}/BrivaRelAction for
                // TrackingType.BrivaRelAction.
                httpClient.BaseAddress = new Uri("https://api.keen.io/3.0/projects/" + ProjectID + "/");

                //Add an Accept header for JSON format.
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                // The key is sent as-is as the Authorization header value.
                httpClient.DefaultRequestHeaders.Add("Authorization", API_Key);

                var request = new HttpRequestMessage(HttpMethod.Post, TrackingType.ToString());
                request.Content = new StringContent(stringPayload, System.Text.Encoding.UTF8, "application/json");

                //send the request 
                Task task = httpClient.SendAsync(request)
                    .ContinueWith(respTask =>
                    {
                        // V1.0.0. Didn't do anything if sent successfully or not. Only for sending
                        if (respTask.Status == TaskStatus.RanToCompletion)
                            respTask.Result.Dispose();
                        // The request and client are disposed in the continuation whatever the
                        // outcome; the response is disposed only when the send completed.
                        request.Dispose();
                        httpClient.Dispose();
                        return;
                    });


            }
            catch
            {
                //Exceptions here aren't important
                LogHandler.WriteToEventLog("Keen Tracking Failed", "Error Tracking", "Warning");
            }
        }


    }

    /// <summary>
    /// Each add-on entry names a service add-on, its input field mapping and its output field.
    /// </summary>
    [Serializable]
    class KeenAddOn
    {
        public string name { get; set; }
        public KeenInput input { get; set; }
        public string output { get; set; }
    }

    [Serializable]
    class KeenInput
    {
        public string ip { get; set; }
    }

    [Serializable]
    class Keen
    {
        public Keen()
        {
            addons = new List<KeenAddOn>() { new KeenAddOn() };
        }

        public List<KeenAddOn> addons { get; set; }
    }


    /// <summary>
    /// The property names become the JSON field names, so their spelling is the payload format.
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
        public Guid SSEventID { get; set; }
        public Guid SSClientID { get; set; }
        public string action { get; set; }
        public string actiondetails { get; set; }
        public string addinversion { get; set; }
        public string excelversion { get; set; }
    }
}
