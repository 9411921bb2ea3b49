/*
 * Copies data from a Jet database file chosen by the user into a SQL Server database.
 * btImport_Click reads six source tables into the shared DataSet valdatiaDS and adds a computed
 * Value column to Move. Only then does it call the import methods in a fixed order: suppliers,
 * groups, products, POS units, unit names, inventory. Each import method opens its own
 * SqlConnection, deletes the rows of its target tables (two of them keep one reserved row),
 * inserts rows built from valdatiaDS, and reports progress through lbInfo and pBar1. The supplier,
 * product and inventory imports also rewrite counters in tb_autonumber.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace GarbeRex
{
	/// <summary>
	/// Single form that reads the chosen Jet database into valdatiaDS, then replaces the matching
	/// tables in the SQL Server database one import method at a time.
	/// </summary>
	public class GarbeRex : Form
	{
		/// <summary>
		/// Holds the tables read by btImport_Click under the source table names. Every Import
		/// method reads it, so it must be filled before any of them runs. ImportPosUnitTb,
		/// ImportSupplierTb and ImportInventoryTb also overwrite some of its cells (null units and
		/// prices, Co_id 99999), and any later reader of those rows sees the new values.
		/// </summary>
		private DataSet valdatiaDS;
		/// <summary>
		/// Folder given to the open-file dialog as its starting folder.
		/// </summary>
		private string dir;
		private IContainer components;
		internal Label Label3;
		internal TextBox txtDbFilePath;
		internal Button btnOpenFileDlg;
		internal OpenFileDialog OpenFileDialogMDF;
		internal Label Label2;
		internal Label Label1;
		internal ProgressBar pBar1;
		internal Label lbInfo;
		internal Button btImport;
		/// <summary>
		/// SQL Server connection used by every Import method; each method opens and disposes its
		/// own SqlConnection with it. The Jet connection in btImport_Click is built separately.
		/// </summary>
		private string connectionString = "Data Source=.\\SQLEXPRESS;Initial Catalog=DRGSTRPRO;Persist Security Info=True;User Instance=False;User ID =sa;Pwd=YOUR_PASSWORD";

		public GarbeRex()
		{
			// The controls must exist before any handler runs; nothing else is set up here.
			this.InitializeComponent();
		}

		/// <summary>
		/// Prepares the progress bar, fills valdatiaDS from the Jet file named in txtDbFilePath,
		/// and then runs the imports. Only a failed read is caught here; exceptions thrown by the
		/// import methods are not caught in this handler.
		/// </summary>
		private void btImport_Click(object sender, EventArgs e)
		{
			this.pBar1.Visible = true;
			// Minimum and Value start at 1, which is why most import methods give Maximum a floor
			// of 1 before stepping.
			this.pBar1.Minimum = 1;
			this.pBar1.Value = 1;
			this.pBar1.Step = 1;
			this.lbInfo.Text = "Please waiting..Importing !!!";
			string productQuery = "SELECT * FROM Product ORDER BY CodeProduct ASC";
			string groupQuery = "SELECT * FROM Gruop";
			string companyQuery = "select * from COMPANY";
			string moveQuery = "select * from Move";
			// Only PosUnit rows with qty above 1 are read, because ImportPosUnitTb builds the
			// single-unit row for each product from the Product table itself, with quantity 1.
			string posUnitQuery = "select * from PosUnit where qty > 1 ORDER BY codeP ASC";
			string unitQuery = "select * from Unit";
			// The path typed or picked in txtDbFilePath goes directly into the Jet connection
			// string.
			OleDbConnection connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + this.txtDbFilePath.Text + ";Jet OLEDB:Database Password=YOUR_DB_PASSWORD");
			this.valdatiaDS = new DataSet();
			try
			{
				connection.Open();
				// One adapter is reused: changing SelectCommand.CommandText between Fill calls
				// reads each query into its own named DataTable.
				using (OleDbCommand command = new OleDbCommand(productQuery, connection))
				{
					using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
					{
						adapter.Fill(this.valdatiaDS, "Product");
						adapter.SelectCommand.CommandText = groupQuery;
						adapter.Fill(this.valdatiaDS, "Gruop");
						adapter.SelectCommand.CommandText = companyQuery;
						adapter.Fill(this.valdatiaDS, "COMPANY");
						adapter.SelectCommand.CommandText = moveQuery;
						adapter.Fill(this.valdatiaDS, "Move");
						// Expression column: Value is SumQty1 times CostNet for each row, e.g. 4 ×
						// 12.5 = 50. ImportInventoryTb sums it per supplier for paymentTotal. It
						// is added after the Fill that creates SumQty1 and CostNet, since the
						// expression needs those columns to exist.
						this.valdatiaDS.Tables["Move"].Columns.Add(new DataColumn("Value", typeof(double), "SumQty1 * CostNet"));
						adapter.SelectCommand.CommandText = posUnitQuery;
						adapter.Fill(this.valdatiaDS, "PosUnit");
						adapter.SelectCommand.CommandText = unitQuery;
						adapter.Fill(this.valdatiaDS, "Unit");
					}
				}
			}
			catch (Exception)
			{
				// Nothing is imported after this message, so the target tables stay as they were.
				Interaction.MsgBox("Reading ValdatiaXP database error! ");
				return;
			}
			finally
			{
				// The Jet connection is closed on both the success and error paths; the imports
				// below use SQL Server only.
				connection.Close();
			}
			// ImportInventoryTb must run last because it sets the final message, fills the bar and
			// disables btImport. Each method replaces its own target rows, so if one throws, the
			// tables replaced before it stay replaced and the later ones are left untouched.
			this.ImportSupplierTb();
			this.ImportProductGroupTb();
			this.ImportProductTb();
			this.ImportPosUnitTb();
			this.ImportUnitNameTb();
			this.ImportInventoryTb();
		}

		/// <summary>
		/// Replaces tb_product with one row per Product row whose CodeProduct is numeric, filling
		/// columns that have no source value with fixed defaults. It then sets the 'Drug' counter
		/// one past the highest productID.
		/// </summary>
		private void ImportProductTb()
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				using (SqlCommand cmd = new SqlCommand("delete from tb_product", conn))
				{
					cmd.ExecuteNonQuery();
					StringBuilder builder = new StringBuilder();
					builder.Append("INSERT INTO tb_product (productID,businessName,businessNameEN,unitNameA,unitNameZ,");
					builder.Append("registerNO,creatorDB,holdLimit,reorderPoint,buyLimit,expireWarning,");
					builder.Append("statusSet,statusActive,pharmacafe,locationIDX,commonNameIDX,drugIDX,groupIDX,note)");
					builder.Append("VALUES (@productID, @businessName,@businessNameEN, @unitNameA,@unitNameZ, @registerNO,");
					builder.Append("@creatorDB,@holdLimit,@reorderPoint,@buyLimit,@expireWarning,@statusSet,");
					builder.Append("@statusActive,@pharmacafe,@locationIDX,@commonNameIDX,@drugIDX,@groupIDX,@note)");
					// The bar spans all Product rows, but rows skipped for a non-numeric code do
					// not step it.
					this.pBar1.Maximum = this.valdatiaDS.Tables["Product"].Rows.Count;
					this.pBar1.Value = 1;
					cmd.CommandText = builder.ToString();
					string groupIdx = string.Empty;
					foreach (DataRow row in this.valdatiaDS.Tables["Product"].Rows)
					{
						cmd.Parameters.Clear();
						// A row with a non-numeric code is skipped entirely, so it gets no product
						// row.
						if (Information.IsNumeric(row["CodeProduct"]))
						{
							cmd.Parameters.AddWithValue("@productID", row["CodeProduct"].ToString());
							cmd.Parameters.AddWithValue("@businessName", row["NameProduct"].ToString());
							cmd.Parameters.AddWithValue("@businessNameEN", string.Empty);
							// {0,-20} left-aligns the text and pads it with spaces to 20
							// characters, e.g. "box" becomes box plus 17 spaces. Longer text is
							// not cut.
							cmd.Parameters.AddWithValue("@unitNameA", string.Format("{0,-20}", row["unit"].ToString()));
							cmd.Parameters.AddWithValue("@unitNameZ", string.Format("{0,-20}", row["unit"].ToString()));
							cmd.Parameters.AddWithValue("@registerNO", string.Empty);
							cmd.Parameters.AddWithValue("@creatorDB", "00000");
							cmd.Parameters.AddWithValue("@holdLimit", Convert.ToInt32(row["MaxStock"]));
							cmd.Parameters.AddWithValue("@reorderPoint", Convert.ToInt32(row["mii"]));
							// buyLimit is MaxStock minus mii, e.g. 100 − 20 = 80.
							cmd.Parameters.AddWithValue("@buyLimit", Convert.ToInt32(row["MaxStock"]) - Convert.ToInt32(row["mii"]));
							cmd.Parameters.AddWithValue("@expireWarning", 180);
							cmd.Parameters.AddWithValue("@statusSet", 0);
							cmd.Parameters.AddWithValue("@statusActive", 0);
							cmd.Parameters.AddWithValue("@pharmacafe", 0);
							cmd.Parameters.AddWithValue("@locationIDX", "00");
							cmd.Parameters.AddWithValue("@commonNameIDX", "0000");
							cmd.Parameters.AddWithValue("@drugIDX", "000");
							// groupIDX uses the same three-digit form as the s_productGroup idx
							// written by ImportProductGroupTb, e.g. 7 gives "007". A missing group
							// maps to "000", the row that import keeps.
							if (row["IDGroupPro1"] == DBNull.Value)
							{
								groupIdx = "000";
							}
							else
							{
								groupIdx = string.Format("{0:000}", Convert.ToInt32(row["IDGroupPro1"]));
							}
							cmd.Parameters.AddWithValue("@groupIDX", groupIdx);
							cmd.Parameters.AddWithValue("@note", string.Empty);
							cmd.ExecuteNonQuery();
							this.pBar1.PerformStep();
						}
					}
					// The top productID sets the next number: e.g. "1234" becomes 1235 and is
					// stored as "001235" under 'Drug'.
					cmd.CommandText = "select top 1 productID from tb_product order by productID DESC";
					string lastNumber = cmd.ExecuteScalar().ToString();
					lastNumber = string.Format("{0:000000}", Convert.ToInt32(lastNumber) + 1);
					cmd.CommandText = "update tb_autonumber set LastNumber = @lastNumber where NumberType = 'Drug'";
					cmd.Parameters.Clear();
					cmd.Parameters.AddWithValue("@lastNumber", lastNumber);
					cmd.ExecuteNonQuery();
				}
			}
			this.lbInfo.Text = "Finish Import Product Table";
		}

		/// <summary>
		/// Replaces tb_posUnit in two passes. The first writes one base row per numeric Product
		/// code, with quantity 1 and the five P_price columns. The second writes one row per
		/// multi-unit PosUnit row, with its qty and five amount columns.
		/// </summary>
		private void ImportPosUnitTb()
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				using (SqlCommand cmd = new SqlCommand("delete from tb_posUnit", conn))
				{
					cmd.ExecuteNonQuery();
					StringBuilder builder = new StringBuilder();
					builder.Append("INSERT INTO tb_posUnit (productID,unitNameS,saleBarcode,");
					builder.Append("unitNameX,saleA,saleB,saleC,saleD,saleE)");
					builder.Append("VALUES (@productID, @unitNameS, @saleBarcode,@unitNameX,");
					builder.Append("@saleA,@saleB,@saleC,@saleD,@saleE)");
					this.pBar1.Maximum = this.valdatiaDS.Tables["Product"].Rows.Count;
					this.pBar1.Value = 1;
					cmd.CommandText = builder.ToString();
					foreach (DataRow row in this.valdatiaDS.Tables["Product"].Rows)
					{
						cmd.Parameters.Clear();
						if (Information.IsNumeric(row["CodeProduct"]))
						{
							cmd.Parameters.AddWithValue("@productID", row["CodeProduct"].ToString());
							// A null unit or price is written back into the Product row as a
							// default unit text or 0, so the Convert calls below always get a
							// value.
							if (row["unit"] == DBNull.Value)
							{
								row["unit"] = "แผง";
							}
							if (row["P_price1"] == DBNull.Value)
							{
								row["P_price1"] = 0;
							}
							if (row["P_price2"] == DBNull.Value)
							{
								row["P_price2"] = 0;
							}
							if (row["P_price3"] == DBNull.Value)
							{
								row["P_price3"] = 0;
							}
							if (row["P_price4"] == DBNull.Value)
							{
								row["P_price4"] = 0;
							}
							if (row["P_price5"] == DBNull.Value)
							{
								row["P_price5"] = 0;
							}
							cmd.Parameters.AddWithValue("@unitNameS", string.Format("{0,-20}", row["unit"].ToString()));
							// The barcode is cut to at most 20 characters; a null Bacode becomes
							// an empty string through ToString.
							cmd.Parameters.AddWithValue("@saleBarcode", row["Bacode"].ToString().Substring(0, Math.Min(row["Bacode"].ToString().Length, 20)));
							cmd.Parameters.AddWithValue("@unitNameX", 1);
							cmd.Parameters.AddWithValue("@saleA", Convert.ToDouble(row["P_price1"]));
							cmd.Parameters.AddWithValue("@saleB", Convert.ToDouble(row["P_price2"]));
							cmd.Parameters.AddWithValue("@saleC", Convert.ToDouble(row["P_price3"]));
							cmd.Parameters.AddWithValue("@saleD", Convert.ToDouble(row["P_price4"]));
							cmd.Parameters.AddWithValue("@saleE", Convert.ToDouble(row["P_price5"]));
							cmd.ExecuteNonQuery();
							this.pBar1.PerformStep();
						}
					}
					// Maximum has a floor of 1 so that an empty PosUnit table still matches the
					// bar's Minimum.
					this.pBar1.Maximum = (this.valdatiaDS.Tables["PosUnit"].Rows.Count == 0) ? 1 : this.valdatiaDS.Tables["PosUnit"].Rows.Count;
					this.pBar1.Value = 1;
					foreach (DataRow posUnitRow in this.valdatiaDS.Tables["PosUnit"].Rows)
					{
						cmd.Parameters.Clear();
						if (Information.IsNumeric(posUnitRow["codeP"]))
						{
							cmd.Parameters.AddWithValue("@productID", posUnitRow["codeP"].ToString());
							if (posUnitRow["textunit"] == DBNull.Value)
							{
								posUnitRow["textunit"] = "แผง";
							}
							cmd.Parameters.AddWithValue("@unitNameS", string.Format("{0,-20}", posUnitRow["textunit"].ToString()));
							cmd.Parameters.AddWithValue("@saleBarcode", posUnitRow["bacodeunit"].ToString().Substring(0, Math.Min(posUnitRow["bacodeunit"].ToString().Length, 20)));
							// qty is passed through as read; the source query keeps only values
							// above 1.
							cmd.Parameters.AddWithValue("@unitNameX", posUnitRow["qty"]);
							if (posUnitRow["amount"] == DBNull.Value)
							{
								posUnitRow["amount"] = 0;
							}
							if (posUnitRow["amount1"] == DBNull.Value)
							{
								posUnitRow["amount1"] = 0;
							}
							if (posUnitRow["amount2"] == DBNull.Value)
							{
								posUnitRow["amount2"] = 0;
							}
							if (posUnitRow["amount3"] == DBNull.Value)
							{
								posUnitRow["amount3"] = 0;
							}
							if (posUnitRow["amount4"] == DBNull.Value)
							{
								posUnitRow["amount4"] = 0;
							}
							cmd.Parameters.AddWithValue("@saleA", Convert.ToDouble(posUnitRow["amount"]));
							cmd.Parameters.AddWithValue("@saleB", Convert.ToDouble(posUnitRow["amount1"]));
							cmd.Parameters.AddWithValue("@saleC", Convert.ToDouble(posUnitRow["amount2"]));
							cmd.Parameters.AddWithValue("@saleD", Convert.ToDouble(posUnitRow["amount3"]));
							cmd.Parameters.AddWithValue("@saleE", Convert.ToDouble(posUnitRow["amount4"]));
							cmd.ExecuteNonQuery();
							this.pBar1.PerformStep();
						}
					}
				}
			}
			this.lbInfo.Text = "Finish Import POS Unit Table";
		}

		/// <summary>
		/// Replaces every s_productGroup row except idx '000' with the Gruop rows whose G_id1 is
		/// positive, stored as three-digit idx values, e.g. 12 gives "012".
		/// </summary>
		private void ImportProductGroupTb()
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				using (SqlCommand cmd = new SqlCommand("delete from s_productGroup where idx <> '000'", conn))
				{
					// Any failure here shows a message and returns normally, so btImport_Click
					// still runs the later imports.
					try
					{
						cmd.ExecuteNonQuery();
						StringBuilder builder = new StringBuilder();
						builder.Append("INSERT INTO s_productGroup (idx,groupName)");
						builder.Append("VALUES (@idx, @groupName)");
						cmd.CommandText = builder.ToString();
						this.pBar1.Maximum = (this.valdatiaDS.Tables["Gruop"].Rows.Count == 0) ? 1 : this.valdatiaDS.Tables["Gruop"].Rows.Count;
						this.pBar1.Value = 1;
						foreach (DataRow row in this.valdatiaDS.Tables["Gruop"].Rows)
						{
							string groupName = row["G_name"].ToString();
							cmd.Parameters.Clear();
							// Ids of zero or below are skipped, so none of them can format to
							// "000" and collide with the kept row.
							if (Convert.ToInt32(row["G_id1"]) > 0)
							{
								cmd.Parameters.AddWithValue("@idx", string.Format("{0:000}", Convert.ToInt32(row["G_id1"])));
								cmd.Parameters.AddWithValue("@groupName", groupName.Substring(0, Math.Min(groupName.Length, 50)));
								cmd.ExecuteNonQuery();
								this.pBar1.PerformStep();
							}
						}
					}
					catch
					{
						this.lbInfo.Text = "Oooop!!! Error Import Group Table";
						Interaction.MsgBox(this.lbInfo.Text);
						return;
					}
				}
			}
			this.lbInfo.Text = "Finish Import Group Table";
		}

		/// <summary>
		/// Replaces tb_supplier (except supID '00000') and all of tb_supplierContact from COMPANY
		/// rows, then sets the 'Supp' counter one past the highest supID.
		/// </summary>
		private void ImportSupplierTb()
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				using (SqlCommand cmd = new SqlCommand("delete from tb_supplier where supID <> '00000'", conn))
				{
					cmd.ExecuteNonQuery();
					cmd.CommandText = "delete from tb_supplierContact";
					cmd.ExecuteNonQuery();
					StringBuilder builder = new StringBuilder();
					builder.Append("INSERT INTO tb_supplier (supID,supName,supAddress,");
					builder.Append("supStreet,supSubDistrict,supProvince,supZip,");
					builder.Append("supTel,supFax,supURL,supEmail,supTax,supNotActive)");
					builder.Append("VALUES (@supID,@supName,@supAddress,");
					builder.Append("@supStreet,@supSubDistrict,@supProvince,@supZip,");
					builder.Append("@supTel,@supFax,@supURL,@supEmail,@supTax,@supNotActive)");
					cmd.CommandText = builder.ToString();
					this.pBar1.Maximum = (this.valdatiaDS.Tables["COMPANY"].Rows.Count == 0) ? 1 : this.valdatiaDS.Tables["COMPANY"].Rows.Count;
					this.pBar1.Value = 1;
					foreach (DataRow row in this.valdatiaDS.Tables["COMPANY"].Rows)
					{
						// Title and name are joined with no separator, then cut to 50 characters
						// below.
						string supName = row["Co_title"].ToString() + row["Co_name"].ToString();
						string supAddress = row["Co_add1"].ToString();
						string supStreet = row["Co_add2"].ToString();
						string supTel = row["Co_tel"].ToString();
						string supFax = row["Co_fax"].ToString();
						string supURL = row["Co_web"].ToString();
						string supEmail = row["Co_mail"].ToString();
						cmd.Parameters.Clear();
						// Co_id 99999 is written back into the row as "00100". Because of that,
						// the contact pass below finds it already remapped. ImportInventoryTb
						// applies the same rule to Move rows.
						if (Convert.ToInt32(row["Co_id"]) == 99999)
						{
							row["Co_id"] = "00100";
						}
						cmd.Parameters.AddWithValue("@supID", row["Co_id"].ToString());
						cmd.Parameters.AddWithValue("@supName", supName.Substring(0, Math.Min(supName.Length, 50)));
						cmd.Parameters.AddWithValue("@supAddress", supAddress.Substring(0, Math.Min(supAddress.Length, 50)));
						cmd.Parameters.AddWithValue("@supStreet", supStreet.Substring(0, Math.Min(supStreet.Length, 50)));
						cmd.Parameters.AddWithValue("@supSubDistrict", string.Empty);
						cmd.Parameters.AddWithValue("@supProvince", string.Empty);
						cmd.Parameters.AddWithValue("@supZip", string.Empty);
						cmd.Parameters.AddWithValue("@supTel", supTel.Substring(0, Math.Min(supTel.Length, 50)));
						cmd.Parameters.AddWithValue("@supFax", supFax.Substring(0, Math.Min(supFax.Length, 50)));
						cmd.Parameters.AddWithValue("@supURL", supURL.Substring(0, Math.Min(supURL.Length, 50)));
						cmd.Parameters.AddWithValue("@supEmail", supEmail.Substring(0, Math.Min(supEmail.Length, 50)));
						cmd.Parameters.AddWithValue("@supTax", string.Empty);
						cmd.Parameters.AddWithValue("@supNotActive", 0);
						cmd.ExecuteNonQuery();
						this.pBar1.PerformStep();
					}
					StringBuilder contactBuilder = new StringBuilder();
					contactBuilder.Append("INSERT INTO tb_supplierContact (contactSupID,contactDept,");
					contactBuilder.Append("contactName,contactLastName,contactNickName,contactMobile)");
					contactBuilder.Append("VALUES (@contactSupID,@contactDept,");
					contactBuilder.Append("@contactName,@contactLastName,@contactNickName,@contactMobile)");
					this.pBar1.Maximum = (this.valdatiaDS.Tables["COMPANY"].Rows.Count == 0) ? 1 : this.valdatiaDS.Tables["COMPANY"].Rows.Count;
					this.pBar1.Value = 1;
					// A second pass over the same COMPANY rows adds one contact per supplier.
					foreach (DataRow contactRow in this.valdatiaDS.Tables["COMPANY"].Rows)
					{
						string contactName = contactRow["Co_sname"].ToString();
						string contactMobile = contactRow["Co_stel"].ToString();
						// This replaces the supplier insert that cmd still holds when the loop
						// begins.
						cmd.CommandText = contactBuilder.ToString();
						cmd.Parameters.Clear();
						if (Convert.ToInt32(contactRow["Co_id"]) == 99999)
						{
							contactRow["Co_id"] = "00100";
						}
						cmd.Parameters.AddWithValue("@contactSupID", contactRow["Co_id"].ToString());
						cmd.Parameters.AddWithValue("@contactDept", string.Empty);
						cmd.Parameters.AddWithValue("@contactName", contactName.Substring(0, Math.Min(contactName.Length, 50)));
						cmd.Parameters.AddWithValue("@contactLastName", string.Empty);
						cmd.Parameters.AddWithValue("@contactNickName", string.Empty);
						cmd.Parameters.AddWithValue("@contactMobile", contactMobile.Substring(0, Math.Min(contactMobile.Length, 20)));
						cmd.ExecuteNonQuery();
						this.pBar1.PerformStep();
					}
					// e.g. a top supID of "120" gives "00121" for the 'Supp' counter.
					cmd.CommandText = "select top 1 supID from tb_supplier order by supID DESC";
					string lastNumber = cmd.ExecuteScalar().ToString();
					lastNumber = string.Format("{0:00000}", Convert.ToInt32(lastNumber) + 1);
					cmd.CommandText = "update tb_autonumber set LastNumber = @lastNumber where NumberType = 'Supp'";
					cmd.Parameters.Clear();
					cmd.Parameters.AddWithValue("@lastNumber", lastNumber);
					cmd.ExecuteNonQuery();
				}
			}
			this.lbInfo.Text = "Finish Import Supplier Table";
		}

		/// <summary>
		/// Replaces tb_inventory with one row per Move row, then rebuilds tb_receive with one
		/// receipt per distinct supplier, numbered from the current year and month.
		/// </summary>
		private void ImportInventoryTb()
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				using (SqlCommand cmd = new SqlCommand("delete from tb_inventory", conn))
				{
					cmd.ExecuteNonQuery();
					// After the delete, the identity seed of tb_inventory is reset to 10, so new
					// rows are numbered from there rather than continuing after the removed ones.
					cmd.CommandText = "DBCC CHECKIDENT (tb_inventory, RESEED, 10)";
					cmd.ExecuteNonQuery();
					StringBuilder builder = new StringBuilder();
					builder.Append("INSERT INTO tb_inventory (productID,receiveID,orderID,");
					builder.Append("dateExpire,qtyReceive,qtyNow,unitPrice,lotNumber)");
					builder.Append("VALUES (@productID,@receiveID,@orderID,");
					builder.Append("@dateExpire,@qtyReceive,@qtyNow,@unitPrice,@lotNumber)");
					// Year and month are read once, so every receiveID built in this run has the
					// same prefix.
					DateTime now = DateTime.Now;
					int month = now.Month;
					int year = now.Year;
					cmd.CommandText = builder.ToString();
					// Collects the distinct Co_id values seen in Move, after remapping, for the
					// receipt pass.
					ArrayList supplierIds = new ArrayList();
					this.pBar1.Maximum = (this.valdatiaDS.Tables["Move"].Rows.Count == 0) ? 1 : this.valdatiaDS.Tables["Move"].Rows.Count;
					this.pBar1.Value = 1;
					foreach (DataRow row in this.valdatiaDS.Tables["Move"].Rows)
					{
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@productID", row["Id"].ToString());
						if (Convert.ToInt32(row["Co_id"]) == 99999)
						{
							row["Co_id"] = "00100";
						}
						// receiveID is the year, a two-digit month and a four-digit Co_id: for
						// month 3 and Co_id 45 it is the year followed by "03" and "0045". The
						// receipt loop builds the same ID for each supplier, which links these
						// inventory rows to their receipt.
						cmd.Parameters.AddWithValue("@receiveID", year + string.Format("{0:00}", month) + string.Format("{0:0000}", Convert.ToInt32(row["Co_id"])));
						cmd.Parameters.AddWithValue("@orderID", string.Empty);
						cmd.Parameters.AddWithValue("@dateExpire", row["X"]);
						cmd.Parameters.AddWithValue("@qtyReceive", row["SumQty"]);
						cmd.Parameters.AddWithValue("@qtyNow", row["SumQty1"]);
						cmd.Parameters.AddWithValue("@unitPrice", row["CostNet"]);
						cmd.Parameters.AddWithValue("@lotNumber", row["Lotno"].ToString());
						cmd.ExecuteNonQuery();
						this.pBar1.PerformStep();
						object coId = row["Co_id"];
						// Contains compares boxed values with Equals, so each Co_id is added once.
						if (!supplierIds.Contains(coId))
						{
							supplierIds.Add(coId);
						}
					}
					// Sorting makes receipts go in ascending supplier order; ArrayList.Sort needs
					// all ids to be of one comparable type.
					supplierIds.Sort();
					cmd.CommandText = "delete from tb_receive";
					cmd.ExecuteNonQuery();
					// The 'Recp' counter is set to the current year and month followed by 101
					// padded to four digits.
					cmd.CommandText = "update tb_autonumber set LastNumber = '" + year + string.Format("{0:00}", month) + string.Format("{0:0000}", 101) + "' Where NumberType = 'Recp'";
					cmd.ExecuteNonQuery();
					StringBuilder receiveBuilder = new StringBuilder();
					receiveBuilder.Append("INSERT INTO tb_receive (receiveID,supID,receiveDate,");
					receiveBuilder.Append("paymentDate,paymentTotal,consignment,refNo,dueDate)");
					receiveBuilder.Append("VALUES (@receiveID,@supID,@receiveDate,");
					receiveBuilder.Append("@paymentDate,@paymentTotal,@consignment,@refNo,@dueDate)");
					this.pBar1.Maximum = (this.valdatiaDS.Tables["Move"].Rows.Count == 0) ? 1 : this.valdatiaDS.Tables["Move"].Rows.Count;
					this.pBar1.Value = 1;
					// Each receipt's total is the sum of the computed Value column over that
					// supplier's Move rows. Its dates are the current time, with a due date 30
					// days later.
					foreach (object supID in supplierIds)
					{
						cmd.CommandText = receiveBuilder.ToString();
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@receiveID", year + string.Format("{0:00}", month) + string.Format("{0:0000}", Convert.ToInt32(supID)));
						cmd.Parameters.AddWithValue("@supID", supID.ToString());
						cmd.Parameters.AddWithValue("@receiveDate", DateTime.Now);
						cmd.Parameters.AddWithValue("@paymentDate", DateTime.Now);
						// The filter compares Co_id with the text of supID, e.g. "Co_id = '100'"
						// for a supplier remapped from 99999.
						cmd.Parameters.AddWithValue("@paymentTotal", this.valdatiaDS.Tables["Move"].Compute("sum(Value)", "Co_id = '" + supID.ToString() + "'"));
						cmd.Parameters.AddWithValue("@consignment", 0);
						cmd.Parameters.AddWithValue("@refNo", string.Empty);
						cmd.Parameters.AddWithValue("@dueDate", DateTime.Now.AddDays(30));
						cmd.ExecuteNonQuery();
						this.pBar1.PerformStep();
					}
				}
			}
			this.lbInfo.Text = "Finish Import Everything, Click X Button to Close";
			// Filling the bar and disabling btImport end the run; no shown code enables the button
			// again.
			this.pBar1.Value = this.pBar1.Maximum;
			this.btImport.Enabled = false;
		}

		/// <summary>
		/// Replaces s_productUnit with one row per Unit row, with textUnit cut to 20 characters.
		/// Repeated names are inserted as they come.
		/// </summary>
		private void ImportUnitNameTb()
		{
			using (SqlConnection conn = new SqlConnection(connectionString))
			{
				conn.Open();
				using (SqlCommand cmd = new SqlCommand("delete from s_productUnit", conn))
				{
					cmd.ExecuteNonQuery();
					StringBuilder builder = new StringBuilder();
					builder.Append("INSERT INTO s_productUnit (unitName)");
					builder.Append("VALUES (@unitName)");
					cmd.CommandText = builder.ToString();
					this.pBar1.Maximum = (this.valdatiaDS.Tables["Unit"].Rows.Count == 0) ? 1 : this.valdatiaDS.Tables["Unit"].Rows.Count;
					this.pBar1.Value = 1;
					foreach (DataRow row in this.valdatiaDS.Tables["Unit"].Rows)
					{
						string unitName = row["textUnit"].ToString();
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@unitName", unitName.Substring(0, Math.Min(unitName.Length, 20)));
						cmd.ExecuteNonQuery();
						this.pBar1.PerformStep();
					}
				}
			}
			this.lbInfo.Text = "Finish Error Import Unit Table";
		}

		/// <summary>
		/// Opens the dialog in the Program Files folder and copies the trimmed chosen path into
		/// txtDbFilePath, which btImport_Click uses as the Jet data source. Cancelling leaves the
		/// box unchanged.
		/// </summary>
		private void btnOpenFileDlg_Click(object sender, EventArgs e)
		{
			try
			{
				this.dir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				this.OpenFileDialogMDF.InitialDirectory = this.dir;
				if (this.OpenFileDialogMDF.ShowDialog() == DialogResult.OK)
				{
					this.txtDbFilePath.Text = this.OpenFileDialogMDF.FileName.Trim();
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
		}

		/// <summary>
		/// Releases the designer's component container when disposing, then disposes the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls and sets their layout between SuspendLayout and ResumeLayout. It
		/// also wires the btnOpenFileDlg and btImport Click handlers and loads the form icon from
		/// resources.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(GarbeRex));
			this.Label3 = new Label();
			this.txtDbFilePath = new TextBox();
			this.btnOpenFileDlg = new Button();
			this.OpenFileDialogMDF = new OpenFileDialog();
			this.Label2 = new Label();
			this.Label1 = new Label();
			this.pBar1 = new ProgressBar();
			this.lbInfo = new Label();
			this.btImport = new Button();
			this.SuspendLayout();
			this.Label3.AutoSize = true;
			this.Label3.ImeMode = ImeMode.NoControl;
			this.Label3.Location = new Point(19, 47);
			this.Label3.Margin = new Padding(4, 0, 4, 0);
			this.Label3.Name = "Label3";
			this.Label3.Size = new Size(183, 16);
			this.Label3.TabIndex = 15;
			this.Label3.Text = "- ปิดโปรแกรม drugstorerx ก่อนด้วย";
			this.txtDbFilePath.Location = new Point(13, 84);
			this.txtDbFilePath.Margin = new Padding(4, 4, 4, 4);
			this.txtDbFilePath.Multiline = true;
			this.txtDbFilePath.Name = "txtDbFilePath";
			this.txtDbFilePath.Size = new Size(292, 59);
			this.txtDbFilePath.TabIndex = 14;
			this.txtDbFilePath.Text = "กดปุ่มขวาเพื่อเลือกฐานข้อมูล valdatiaxp ปกติจะอยู่ที่ c:\\program files\\pharcarexp\\DB\\xxx.mdf";
			this.btnOpenFileDlg.ImeMode = ImeMode.NoControl;
			this.btnOpenFileDlg.Location = new Point(315, 82);
			this.btnOpenFileDlg.Margin = new Padding(4, 4, 4, 4);
			this.btnOpenFileDlg.Name = "btnOpenFileDlg";
			this.btnOpenFileDlg.Size = new Size(51, 62);
			this.btnOpenFileDlg.TabIndex = 13;
			this.btnOpenFileDlg.Text = "...";
			this.btnOpenFileDlg.UseVisualStyleBackColor = true;
			this.btnOpenFileDlg.Click += new EventHandler(this.btnOpenFileDlg_Click);
			this.OpenFileDialogMDF.FileName = "OpenFileDialog1";
			this.Label2.AutoSize = true;
			this.Label2.ImeMode = ImeMode.NoControl;
			this.Label2.Location = new Point(16, 31);
			this.Label2.Margin = new Padding(4, 0, 4, 0);
			this.Label2.Name = "Label2";
			this.Label2.Size = new Size(278, 16);
			this.Label2.TabIndex = 12;
			this.Label2.Text = "- โปรแกรม Folder ต้องเป็น c:\\program\\drugstorerx";
			this.Label1.AutoSize = true;
			this.Label1.ImeMode = ImeMode.NoControl;
			this.Label1.Location = new Point(13, 11);
			this.Label1.Margin = new Padding(4, 0, 4, 0);
			this.Label1.Name = "Label1";
			this.Label1.Size = new Size(318, 16);
			this.Label1.TabIndex = 11;
			this.Label1.Text = "- ใช้ import Database จาก ValdatiaXp -> DrugStoreRx";
			this.pBar1.ImeMode = ImeMode.NoControl;
			this.pBar1.Location = new Point(15, 194);
			this.pBar1.Margin = new Padding(4, 4, 4, 4);
			this.pBar1.Name = "pBar1";
			this.pBar1.Size = new Size(345, 18);
			this.pBar1.TabIndex = 10;
			this.lbInfo.BorderStyle = BorderStyle.Fixed3D;
			this.lbInfo.ImeMode = ImeMode.NoControl;
			this.lbInfo.Location = new Point(13, 161);
			this.lbInfo.Margin = new Padding(4, 0, 4, 0);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new Size(348, 30);
			this.lbInfo.TabIndex = 9;
			this.btImport.ImeMode = ImeMode.NoControl;
			this.btImport.Location = new Point(15, 220);
			this.btImport.Margin = new Padding(4, 4, 4, 4);
			this.btImport.Name = "btImport";
			this.btImport.Size = new Size(347, 34);
			this.btImport.TabIndex = 8;
			this.btImport.Text = "นำเข้าฐานข้อมูลจาก pharmacare xp";
			this.btImport.UseVisualStyleBackColor = true;
			this.btImport.Click += new EventHandler(this.btImport_Click);
			this.AutoScaleDimensions = new SizeF(8f, 16f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.PaleGreen;
			this.ClientSize = new Size(379, 262);
			this.Controls.Add(this.Label3);
			this.Controls.Add(this.txtDbFilePath);
			this.Controls.Add(this.btnOpenFileDlg);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.pBar1);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.btImport);
			this.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 222);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Margin = new Padding(4, 4, 4, 4);
			this.Name = "GarbeRex";
			this.Text = "ValdatiaXpImporter";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
