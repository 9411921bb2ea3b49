using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace GarbeRex.Tests
{
	/// <summary>
	/// Makes a small source file, starts the SQL Server stand-in as the README does on a fresh DRGSTRPRO,
	/// then clicks import once on the source file and once on a missing file.
	/// </summary>
	public class ImportFixture : IDisposable
	{
		/// <summary>
		/// Besides ordinary rows, the data holds values ImportTests expects to be cut or rejected:
		/// a 25-digit barcode, names over 50 characters, NULL units and prices, a group with a NULL
		/// id and a non-numeric product code.
		/// </summary>
		private const string Source = @"
CREATE TABLE Product (CodeProduct text, NameProduct text, unit text, MaxStock integer, mii integer, IDGroupPro1 integer,
	P_price1 real, P_price2 real, P_price3 real, P_price4 real, P_price5 real, Bacode text);
INSERT INTO Product VALUES ('000123', 'Aspirin', 'box', 100, 20, 7, 5, 4.5, 4, 3.5, NULL, '1234567890123456789012345'),
	('000045', 'Gauze', NULL, 10, 2, NULL, 1, 1, 1, 1, 1, '885'), ('A-1', 'Not numeric', 'box', NULL, NULL, 7, 1, 1, 1, 1, 1, '');
CREATE TABLE Gruop (G_id1 integer, G_name text);
INSERT INTO Gruop VALUES (7, 'Pain relief and fever, for adults and for children over twelve'), (0, 'None'), (NULL, 'No id');
CREATE TABLE COMPANY (Co_id text, Co_title text, Co_name text, Co_add1 text, Co_add2 text, Co_tel text, Co_fax text,
	Co_web text, Co_mail text, Co_sname text, Co_stel text);
INSERT INTO COMPANY VALUES ('00250', 'Siam ', 'Pharmaceutical Wholesale and Distribution Company Limited', '1 Road', 'Bangkok',
	'021234567', '021234568', 'siam.example', 'a@siam.example', 'Somchai', '081-234-5678 ext 1234'),
	('99999', '', 'Cash buyer', '', '', '', '', '', '', 'Nok', '02');
CREATE TABLE Move (Id text, Co_id text, X datetime, SumQty integer, SumQty1 integer, CostNet currency, Lotno text);
INSERT INTO Move VALUES ('000123', '00250', '2027-06-30', 12, 10, 2.5, 'L1'), ('000045', '00250', '2027-01-31', 4, 4, 1.25, 'L2'),
	('000123', '99999', '2028-02-29', 3, 3, 2, 'L3');
CREATE TABLE PosUnit (codeP text, textunit text, bacodeunit text, qty integer, amount real, amount1 real, amount2 real,
	amount3 real, amount4 real);
INSERT INTO PosUnit VALUES ('000123', 'box of 10', '9876543210987654321098', 10, 45, 44, 43, 42, NULL),
	('000045', NULL, '1', 5, 4, 4, 4, 4, 4), ('000123', 'tab', '2', 1, 1, 1, 1, 1, 1);
CREATE TABLE Unit (textUnit text);
INSERT INTO Unit VALUES ('tablet'), ('bottle of one hundred tablets');";

		private Process server;
		internal string SourcePath;
		internal List<string> MessageBoxTexts = new List<string>();
		internal GarbeRex Form;

		public ImportFixture()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test binaries until a folder holds src/DRGSTRPRO.sql. If none
			// does, root ends up null and Path.Combine throws ArgumentNullException.
			while (!File.Exists(Path.Combine(root, "src/DRGSTRPRO.sql")))
			{
				root = Path.GetDirectoryName(root);
			}
			// A new folder on each run means DRGSTRPRO.db is missing there, so the server creates
			// it from the schema before listening.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			this.SourcePath = Path.Combine(folder, "valdatia.db");
			using (SqliteConnection source = new SqliteConnection("Data Source=" + this.SourcePath))
			{
				source.Open();
				new SqliteCommand(Source, source).ExecuteNonQuery();
			}
			ProcessStartInfo start = new ProcessStartInfo("mono", "stubs/SqlExpress/bin/Debug/net48/SqlExpress.exe " + Path.Combine(folder, "DRGSTRPRO.db") + " src/DRGSTRPRO.sql");
			start.WorkingDirectory = root;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			this.server = Process.Start(start);
			// The server prints its one line only after its listeners are bound, so waiting for
			// that line keeps the imports from connecting too early.
			this.server.StandardOutput.ReadLine();
			// The handler stops at the first form that is not a GarbeRex. It records every private
			// instance field of that form, with non-string values added as null, then queues Close
			// through BeginInvoke. A window shown during an import is closed this way on later
			// idle passes, and the import then goes on.
			Application.Idle += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!(form is GarbeRex))
					{
						foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
						{
							this.MessageBoxTexts.Add(field.GetValue(form) as string);
						}
						form.BeginInvoke(new MethodInvoker(form.Close));
						break;
					}
				}
			};
			// Only the first form is kept, for its final label and button state. The missing-file
			// import runs second, so the rows that the tests count are those of the first import
			// alone.
			this.Form = this.Import(this.SourcePath);
			this.Import(Path.Combine(folder, "missing.mdb"));
		}

		/// <summary>
		/// Each import uses a new form. The form is shown before the click, and PerformClick runs
		/// the import handler before returning.
		/// </summary>
		internal GarbeRex Import(string path)
		{
			GarbeRex form = new GarbeRex();
			form.Show();
			form.txtDbFilePath.Text = path;
			form.btImport.PerformClick();
			return form;
		}

		/// <summary>
		/// Each row's values joined by '|', read through SqlClient with the form's connection string.
		/// </summary>
		internal static string[] Rows(string sql)
		{
			List<string> rows = new List<string>();
			// string.Join turns DBNull into an empty string, so a NULL column appears as nothing
			// between bars, as in "00000|".
			using (SqlConnection conn = new SqlConnection("Data Source=.\\SQLEXPRESS;Initial Catalog=DRGSTRPRO;Persist Security Info=True;User Instance=False;User ID =sa;Pwd=YOUR_PASSWORD"))
			{
				conn.Open();
				using (SqlDataReader reader = new SqlCommand(sql, conn).ExecuteReader())
				{
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						reader.GetValues(values);
						rows.Add(string.Join("|", values));
					}
				}
			}
			return rows.ToArray();
		}

		public void Dispose()
		{
			// Only the server process is ended; the temp folder and its databases stay on disk.
			this.server.Kill();
		}
	}
}
