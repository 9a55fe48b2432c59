namespace MellaVio.Common.Util.IPMonitor
{
	using System;
	using System.Windows.Forms;

	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			// Both rendering calls must run before the form is constructed, because
			// SetCompatibleTextRenderingDefault throws once any window exists.
			Application.SetCompatibleTextRenderingDefault(false);
			MainForm form = new MainForm();
			form.SetExecMode(Application.CommonAppDataPath, args);
			Application.Run(form);
		}
	}
}
