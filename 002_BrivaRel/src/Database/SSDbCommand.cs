namespace BrivaRel.Database {
	using Microsoft.Data.SqlClient;
	using System.Data;

	public class SSDbCommand {
		#region c'tor

		protected SSDbCommand() { }

		public SSDbCommand(BrivaRel.GarvaNor.SSDBConnection objConnection, string strPasswordIfNotSavedInDocument) {
			_connection = new SqlConnection(objConnection.GetConnectionString(strPasswordIfNotSavedInDocument));
			_command = new SqlCommand("", _connection);
			_command.CommandTimeout = objConnection.iExecutionTimeout;
			_command.CommandType = CommandType.Text;
			_result = "";

			_connection.Open();
			_connection.InfoMessage += delegate(object sender, SqlInfoMessageEventArgs e) { _result += "\r\n" + e.Message; };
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

		#endregion

		#region Attributes

		private SqlConnection _connection { get; set; }
		private SqlCommand _command { get; set; }
		private SqlTransaction _transaction { get; set; }
		private string _result { get; set; }

		#endregion

		#region Methods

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
			int returnValue = (int)_command.ExecuteScalar();
			return returnValue;
		}

		public SqlDataReader ExecuteReader() {
			SqlDataReader returnValue= _command.ExecuteReader();
			return returnValue;
		}

		public void Close() { _connection.Close(); }

		#endregion
	}
}
