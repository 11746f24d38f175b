namespace BrivaRel.Services.Logging
{
    /// <summary>
    /// V1.0.0. Implements the <see cref="ILogHandler"/>. To empty log handling
    /// </summary>
    public class NoLogHandler : ILogHandler
    {
        /// <summary>
        /// Every member ignores its arguments, so log calls, including those made from catch
        /// blocks, neither write anything nor throw.
        /// </summary>
        public void LogError(string strMessage, string strMethod)
        {
            //Do nothing
        }

        public void LogInfo(string strMessage, string strMethod)
        {
            //Do nothing
        }

        public void LogInfoLevelDebug(string strMessage, string strMethod)
        {
            //Do nothing
        }

        public void LogInfoLevelHigh(string strMessage, string strMethod)
        {
            //Do nothing
        }

        public void WriteToEventLog(string strMessage, string strMethod, string strMsgType)
        {
            //Do nothing
        }

    }
}
