using System;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Net.Http;

namespace BrivaRel.Database
{
    public partial class Export
    {

        private void Rollback(SSDbCommand objDBCommand)
        {
            // Does nothing when no command exists.
            if (objDBCommand != null)
            {
                objDBCommand.RollbackTransaction();
                objDBCommand.Close();
            }
        }

        private static void OnRowUpdated(object sender, SqlRowUpdatedEventArgs e, Delegate SetCurrentProgress)
        {
            // DynamicInvoke binds at run time, so SetCurrentProgress must take one int or this
            // throws.
            SetCurrentProgress.DynamicInvoke(e.RecordsAffected);
        }
    }
}
