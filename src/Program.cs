/*
 * Turns on visual styles and runs one GarbeRex window until it closes.
 */
using System;
using System.Windows.Forms;

namespace GarbeRex
{
	internal static class Program
	{
		[STAThread]
		internal static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new GarbeRex());
		}
	}
}
