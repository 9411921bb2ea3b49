using System;
using System.Globalization;
using Xunit;

namespace GarbeRex.Tests
{
	public class ImportTests : IClassFixture<ImportFixture>
	{
		private ImportFixture fixture;

		public ImportTests(ImportFixture fixture)
		{
			this.fixture = fixture;
		}

		private static string Counter(string type)
		{
			// Takes the first row only, so a NumberType with no row throws
			// IndexOutOfRangeException.
			return ImportFixture.Rows("select LastNumber from tb_autonumber where NumberType = '" + type + "'")[0];
		}

		[Fact]
		public void AMissingSourceFileShowsTheReadErrorAndImportsNothing()
		{
			Assert.Contains("Reading ValdatiaXP database error! ", this.fixture.MessageBoxTexts);
			// Three rows, the same ones SuppliersAndContacts lists, so the missing-file import
			// added no supplier.
			Assert.Equal(3, ImportFixture.Rows("select supID from tb_supplier").Length);
		}

		[Fact]
		public void SuppliersAndContacts()
		{
			// Co_title and Co_name are joined and cut to 50 characters: "Siam " (5) +
			// "Pharmaceutical Wholesale and Distribution Com" (45). The mobile "081-234-5678 ext
			// 1234" keeps its first 20 characters.
			Assert.Equal(new string[] { "00000|", "00100|Cash buyer", "00250|Siam Pharmaceutical Wholesale and Distribution Com" }, ImportFixture.Rows("select supID, supName from tb_supplier order by supID"));
			Assert.Equal(new string[] { "00100|Nok|02", "00250|Somchai|081-234-5678 ext 123" }, ImportFixture.Rows("select contactSupID, contactName, contactMobile from tb_supplierContact order by contactSupID"));
			Assert.Equal("00251", Counter("Supp"));
		}

		[Fact]
		public void ProductGroupsAndTheErrorOfAGroupWithNoId()
		{
			Assert.Contains("Oooop!!! Error Import Group Table", this.fixture.MessageBoxTexts);
			// Group ids are padded to three digits (7 gives "007"), and the name is cut to its
			// first 50 characters. The NULL-id group is missing and raised the error message
			// instead.
			Assert.Equal(new string[] { "000|", "007|Pain relief and fever, for adults and for children" }, ImportFixture.Rows("select idx, groupName from s_productGroup order by idx"));
		}

		[Fact]
		public void Products()
		{
			// buyLimit is MaxStock minus mii: 100 - 20 = 80 and 10 - 2 = 8. A NULL unit becomes 20
			// spaces, and the product "A-1" is absent.
			Assert.Equal(new string[] { "000045|Gauze|" + new string(' ', 20) + "|8|000", "000123|Aspirin|box" + new string(' ', 17) + "|80|007" }, ImportFixture.Rows("select productID, businessName, unitNameA, buyLimit, groupIDX from tb_product order by productID"));
			Assert.Equal("000124", Counter("Drug"));
		}

		[Fact]
		public void PosUnits()
		{
			// Each product gets one unit row of its own, built from the Product table: unitNameX
			// 1, its barcode cut to 20 characters, P_price1 to P_price5 with NULL as 0, and NULL
			// units as "แผง". Its PosUnit rows follow, with barcodes also cut to 20 characters.
			Assert.Equal(new string[] {
				"000045|แผง" + new string(' ', 17) + "|885|1|1|1|1|1|1",
				"000045|แผง" + new string(' ', 17) + "|1|5|4|4|4|4|4",
				"000123|box" + new string(' ', 17) + "|12345678901234567890|1|5|4.5|4|3.5|0",
				"000123|box of 10" + new string(' ', 11) + "|98765432109876543210|10|45|44|43|42|0" },
				ImportFixture.Rows("select productID, unitNameS, saleBarcode, unitNameX, saleA, saleB, saleC, saleD, saleE from tb_posUnit order by productID, unitNameX"));
		}

		[Fact]
		public void UnitNames()
		{
			Assert.Equal(new string[] { "bottle of one hundre", "tablet" }, ImportFixture.Rows("select unitName from s_productUnit order by unitName"));
		}

		[Fact]
		public void InventoryAndReceipts()
		{
			string month = DateTime.Now.ToString("yyyyMM");
			// receiveID is the current month followed by the last four digits of the supplier id,
			// so 00250 gives 0250.
			Assert.Equal(new string[] { "000045|" + month + "0250|4|4|1.25|L2", "000123|" + month + "0100|3|3|2|L3", "000123|" + month + "0250|12|10|2.5|L1" }, ImportFixture.Rows("select productID, receiveID, qtyReceive, qtyNow, unitPrice, lotNumber from tb_inventory order by productID, receiveID"));
			// paymentTotal sums qtyNow times unitPrice over the supplier's items: 10 × 2.5 + 4 ×
			// 1.25 = 30, and 3 × 2 = 6.
			Assert.Equal(new string[] { month + "0100|00100|6", month + "0250|00250|30" }, ImportFixture.Rows("select receiveID, supID, paymentTotal from tb_receive order by supID"));
			foreach (string dates in ImportFixture.Rows("select receiveDate, dueDate from tb_receive"))
			{
				string[] pair = dates.Split('|');
				Assert.Equal(30, Math.Round((DateTime.Parse(pair[1], CultureInfo.InvariantCulture) - DateTime.Parse(pair[0], CultureInfo.InvariantCulture)).TotalDays));
			}
			Assert.Equal(month + "0101", Counter("Recp"));
			Assert.Equal("Finish Import Everything, Click X Button to Close", this.fixture.Form.lbInfo.Text);
			Assert.False(this.fixture.Form.btImport.Enabled);
			// Imports the same file again on a new form, so this test changes the shared database
			// for any test that runs after it.
			this.fixture.Import(this.fixture.SourcePath);
			Assert.Equal(new string[] { "11" }, ImportFixture.Rows("select min(inventoryID) from tb_inventory"));
		}
	}
}
