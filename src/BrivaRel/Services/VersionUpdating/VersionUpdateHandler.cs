namespace BrivaRel.Services.VersionUpdating
{
    #region Description
    /// <summary>
    /// Class for calling version update Logic
    /// Version 1.0.0
    /// </summary>
    #endregion
    public class VersionUpdateHandler
    {
        #region Instance Methoids
        // Implements the IVersionUpdateHandler
        // Allow to be changed from implementation in BrivaRel), as this is the assembly with the UI
        private static IVersionUpdateHandler versionUpdater = new SSVersionUpdateHandler();
        /// <summary>
        /// The setter swaps the implementation for every caller of the static methods. A null value
        /// makes the next call throw.
        /// </summary>
        public static IVersionUpdateHandler Handler 
        { 
            get { return versionUpdater; } 
            set { versionUpdater = value; }
        }

        #region CheckUserCanGetUpdate()
        public static bool CheckUserCanGetUpdate()
        {
            return Handler.CheckUserCanGetUpdate();
        }
        #endregion

        #region CheckForUpdate(bool onExcelStartup)
        public static void CheckForUpdate(bool onExcelStartup)
        {
            Handler.CheckForUpdate(onExcelStartup);
        }
        #endregion
        #endregion
    }
}
