// Stand-in for System.Data.OleDb and the Jet provider, which Mono does not implement: the connection
// string's Data Source is opened as an existing SQLite file and the queries run on it through
// Mono.Data.Sqlite. Only the members that btImport_Click calls are here; provider and password are not used.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection Connection;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder source = new DbConnectionStringBuilder();
			source.ConnectionString = connectionString;
			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = (string)source["Data Source"];
			// Jet fails on a missing file, so SQLite must not create one.
			builder.FailIfMissing = true;
			this.Connection = new SqliteConnection(builder.ToString());
		}

		public void Open()
		{
			this.Connection.Open();
		}

		public void Close()
		{
			this.Connection.Close();
		}
	}

	public class OleDbCommand : IDisposable
	{
		internal SqliteCommand Command;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			this.Command = new SqliteCommand(commandText, connection.Connection);
		}

		public string CommandText
		{
			get { return this.Command.CommandText; }
			set { this.Command.CommandText = value; }
		}

		public void Dispose()
		{
			this.Command.Dispose();
		}
	}

	public class OleDbDataAdapter : IDisposable
	{
		private SqliteDataAdapter adapter;

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			this.SelectCommand = selectCommand;
			this.adapter = new SqliteDataAdapter(selectCommand.Command);
		}

		public OleDbCommand SelectCommand { get; private set; }

		public int Fill(DataSet dataSet, string srcTable)
		{
			return this.adapter.Fill(dataSet, srcTable);
		}

		public void Dispose()
		{
			this.adapter.Dispose();
		}
	}
}
