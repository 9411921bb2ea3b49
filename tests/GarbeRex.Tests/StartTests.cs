/*
 * Runs Program.Main itself and, on the first idle pass, reads the window's texts, icon size, back
 * colour and control count. It then closes the window, so Application.Run and Main return before
 * the asserts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

// Windows Forms under Mono draws from one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarbeRex.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainRunsTheWindowAsInitializeComponentSetsIt()
		{
			string[] texts = null;
			Size icon = Size.Empty;
			Color back = Color.Empty;
			int count = 0;
			EventHandler idle = null;
			idle = delegate
			{
				// The handler unhooks itself first, so it runs only once. The last open form is
				// the one that Main opened.
				Application.Idle -= idle;
				GarbeRex form = (GarbeRex)Application.OpenForms[Application.OpenForms.Count - 1];
				texts = new string[] { form.Text, form.btnOpenFileDlg.Text, form.btImport.Text, form.Label1.Text };
				icon = form.Icon.Size;
				back = form.BackColor;
				count = form.Controls.Count;
				form.Close();
			};
			Application.Idle += idle;
			Program.Main();
			Assert.Equal(new string[] { "ValdatiaXpImporter", "...", "นำเข้าฐานข้อมูลจาก pharmacare xp", "- ใช้ import Database จาก ValdatiaXp -> DrugStoreRx" }, texts);
			Assert.Equal(new Size(16, 16), icon);
			Assert.Equal(Color.PaleGreen, back);
			Assert.Equal(8, count);
		}
	}
}
