namespace BrivaRel.Services.Logging
{
    
    /// <summary>
    /// Interface used to implement interface for Log Handler for  SQL Spreads
    /// </summary>
    public interface ILogHandler
    {        
        /// <summary>
        /// Method logs Info message without priority
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">OS Method Name</param>
        void LogInfo(string strMessage, string strMethod);

        /// <summary>
        /// Method logs Info message with High level priority
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">OS Method Name</param>
        void LogInfoLevelHigh(string strMessage, string strMethod);

        /// <summary>
        /// Method logs Info message with Debug level priority
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">OS Method Name</param>
        void LogInfoLevelDebug(string strMessage, string strMethod);


        /// <summary>
        /// Method logs Error
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">OS Method Name</param>
        void LogError(string strMessage, string strMethod);

        /// <summary>
        /// Method logs Info or Error in queue for further writing in the log in the background worker thread
        /// </summary>
        /// <param name="strMessage">Message</param>
        /// <param name="strMethod">OS Method Name</param>
        /// <param name="strMsgType">Type of message (INFO or ERROR)</param>
        void WriteToEventLog(string strMessage, string strMethod, string strMsgType);
    }
}
