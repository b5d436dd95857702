using System;
using System.Windows.Forms;

namespace Floormap3D
{
	/// <summary>
	/// The start of the program: the main form reads the command line (-mfl, -fm3di, -desktop) itself.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
