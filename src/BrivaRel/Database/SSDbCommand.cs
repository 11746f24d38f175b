/*
 * Runs SQL against one SQL Server connection through a single reusable command, either as text or
 * as a stored procedure, synchronously or asynchronously, optionally inside a transaction. The
 * two-argument constructor opens the connection immediately and records server info messages into
 * Result and IntWithSqlError. The one-argument constructor leaves the connection closed, so
 * OpenConnectionAsync must complete before any execute or BeginTransaction.
 */
namespace BrivaRel.Database {
	using Microsoft.Data.SqlClient;
	using System.Data;
	using System.Threading.Tasks;

	public class SSDbCommand : System.IDisposable {
		#region c'tor

		protected SSDbCommand() { }

		public SSDbCommand(BrivaRel.GarvaNor.SSDBConnection objConnection, string strPasswordIfNotSavedInDocument) {
			_connection = new SqlConnection(objConnection.GetConnectionString(strPasswordIfNotSavedInDocument));
			_command = new SqlCommand("", _connection);
			_command.CommandTimeout = objConnection.iExecutionTimeout;
			_command.CommandType = CommandType.Text;
			_result = "";

			_connection.Open();
			// The handlers are attached after Open, so messages raised while opening are not
			// recorded; each later message, such as PRINT output, is appended after a CRLF, so
			// Result begins with a line break.
			_connection.InfoMessage += delegate(object sender, SqlInfoMessageEventArgs e) { _result += "\r\n" + e.Message; };
			// Only the first error's number in each message event is kept, overwriting the
			// previous value.
			_connection.InfoMessage += delegate(object sender, SqlInfoMessageEventArgs e) { IntWithSqlError = e.Errors[0].Number; };
		}

		/// <summary>
		/// With the connection's own password; the connection is opened by OpenConnectionAsync.
		/// </summary>
		public SSDbCommand(BrivaRel.GarvaNor.SSDBConnection objConnection) {
			// Only this constructor sets DBConnection; the other leaves it null.
			DBConnection = objConnection;
			_connection = new SqlConnection(objConnection.GetConnectionString(objConnection.SQLPassword));
			_command = new SqlCommand("", _connection);
			_command.CommandTimeout = objConnection.iExecutionTimeout;
			_result = "";
		}

		#endregion

		#region Properties

		public SqlCommand Command { get { return _command; } }
		public SqlParameterCollection Parameters { get { return _command.Parameters; } }

		public virtual string CommandText {
			get { return _command.CommandText; }
			set { _command.CommandText = value; }
		}

		public string Result { get { return _result; } }

		public BrivaRel.GarvaNor.SSDBConnection DBConnection { get; private set; }

		/// <summary>
		/// The number of the last message the server sent on the connection (0 for a PRINT).
		/// </summary>
		public int IntWithSqlError { get; private set; }

		#endregion

		#region Attributes

		private SqlConnection _connection { get; set; }
		private SqlCommand _command { get; set; }
		private SqlTransaction _transaction { get; set; }
		private string _result { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Needs an open connection, and CommitTransaction or RollbackTransaction need this call
		/// first, since _transaction is otherwise null.
		/// </summary>
		public void BeginTransaction() {
			_transaction = _connection.BeginTransaction();
			_command.Transaction = _transaction;
		}

		public void CommitTransaction() { _transaction.Commit(); }

		public void RollbackTransaction() { _transaction.Rollback(); }

		public virtual int ExecuteNonQuery() {
			int returnValue = _command.ExecuteNonQuery();
			return returnValue;
		}

		public int ExecuteScalar() {
			object scalar = _command.ExecuteScalar();
			// No rows (null) and a NULL column both give 0; other values are converted, so a
			// decimal 7.6 becomes 8.
			int returnValue = (scalar == null || scalar is System.DBNull) ? 0 : System.Convert.ToInt32(scalar);
			return returnValue;
		}

		public SqlDataReader ExecuteReader() {
			SqlDataReader returnValue= _command.ExecuteReader();
			return returnValue;
		}

		public void Close() { _connection.Close(); }

		/// <summary>
		/// Parameters already added stay on the command and are sent with the procedure call.
		/// </summary>
		public void CreateStoredProcedureCommand(string strProcedureName) {
			_command.CommandText = strProcedureName;
			_command.CommandType = CommandType.StoredProcedure;
		}

		public void AddSqlParameter(string strName, object objValue) { _command.Parameters.AddWithValue(strName, objValue); }

		public Task OpenConnectionAsync() { return _connection.OpenAsync(); }

		public Task<SqlDataReader> ExecuteReaderAsync() { return _command.ExecuteReaderAsync(); }

		public void Dispose() {
			_command.Dispose();
			_connection.Dispose();
		}

		#endregion
	}
}
