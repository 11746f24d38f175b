namespace BrivaRel.Services.Logging
{
    /// <summary>
    /// Log handler whose every method ignores its arguments. Code holding it can log
    /// unconditionally, with no output and no exceptions.
    /// </summary>
    public class NoLogHandler : ILogHandler
    {
        public void LogError(string strMessage, string strMethod)
        {
            ;//do nothing
        }

        public void LogInfo(string strMessage, string strMethod)
        {
            ;//do nothing
        }

        public void LogInfoLevelDebug(string strMessage, string strMethod)
        {
            ;//do nothing
        }

        public void LogInfoLevelHigh(string strMessage, string strMethod)
        {
            ;//do nothing
        }

        public void WriteToEventLog(string strMessage, string strMethod, string strMsgType)
        {
            ;//do nothing
        }

    }//end of class

}//end of namespace
