namespace BrivaRel.Services.VersionUpdating
{
    /// <summary>
    /// Interface used to implement interface for Version Update Handler for  SQL Spreads
    /// </summary>
    public interface IVersionUpdateHandler
    {
        ///<summary>
        /// Method checks whether user has the permissions for updating and downloading the latest version of SQL Spreads
        ///</summary> 
        bool CheckUserCanGetUpdate();

        ///<summary>
        /// Method to contact Google Storage Bucket and to check the latest version
        ///</summary> 
        void CheckForUpdate(bool onExcelStartup);
    }


}
