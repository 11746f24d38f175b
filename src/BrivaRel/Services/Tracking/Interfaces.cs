namespace BrivaRel.Services.Tracking
{



    /// <summary>
    /// Interface used to implement interface for IUsage Tracking handler for  SQL Spreads
    /// </summary>
    public interface IUsageTracking
    {
        ///<summary>
        /// Method track action in Google Analytic
        ///</summary>
        ///<param name="ActionName">Action Name</param>
        void TrackAction(string ActionName);


        ///<summary>
        /// Method track action in Google Analytic
        ///</summary>
        ///<param name="ActionName">Action Name</param>
        ///<param name="ActionDetails">Action Details</param>
        void TrackAction(string ActionName, string ActionDetails);

        ///<summary>
        /// Method track error message in Google Analytic
        ///</summary>
        ///<param name="ErrorMsg">Exception Message in Excel VSTO add-in</param>
        void TrackError(string ErrorMsg);

    }

    /// <summary>
    /// Type of tracking (normal event and error)
    /// </summary>
    enum TrackingType
    {
        /// <summary>
        /// The default underlying values are 0 here and 1 for BrivaRelError. Reordering the
        /// members changes those numbers wherever they are stored or compared.
        /// </summary>
        BrivaRelAction,
        BrivaRelError
    }
}
