/*
 * Export helpers that roll back and close a command's transaction, and pass row-update counts to a
 * progress callback.
 */
using System;
using Microsoft.Data.SqlClient;

namespace BrivaRel.Database {
	public partial class Export {
		private void Rollback(SSDbCommand objDBCommand) {
			// A null command means there is nothing to undo.
			if (object.ReferenceEquals(objDBCommand, null))
				return;

			objDBCommand.RollbackTransaction();
			objDBCommand.Close();
		}

		// row copied event handler. for progress bar
		private static void OnRowUpdated(object sender, SqlRowUpdatedEventArgs e, Delegate SetCurrentProgress) {
			// The callback must accept a single int argument.
			SetCurrentProgress.DynamicInvoke(new Object[] { e.RecordsAffected });
		}
	}
}
