namespace MellaVio.Common.Util.IPMonitor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the configuration in a property grid, with Save and Check IP buttons.
	/// </summary>
	public class MainForm : Form
	{
		private IPMonitor ipMonitor;
		// "/check": check the IP once, then exit without showing the window
		private bool checkOnly = false;

		private PropertyGrid propertyGrid = new PropertyGrid();
		private Button saveButton = new Button();
		private Button checkButton = new Button();

		public MainForm()
		{
			Text = "Dynamic IP Monitor";
			ClientSize = new Size(480, 520);

			propertyGrid.SetBounds(10, 10, 460, 465);
			propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			saveButton.Text = "Save";
			saveButton.SetBounds(314, 485, 75, 25);
			saveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			saveButton.Click += new EventHandler(saveButton_Click);
			checkButton.Text = "Check IP";
			checkButton.SetBounds(395, 485, 75, 25);
			checkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			checkButton.Click += new EventHandler(checkButton_Click);
			Controls.AddRange(new Control[] { propertyGrid, saveButton, checkButton });
			Load += new EventHandler(MainForm_Load);
		}

		/// <summary>
		/// Read the configuration from appDataPath.
		/// With the argument "/check", check the IP once for a scheduler; else show the configuration.
		/// </summary>
		/// <param name="appDataPath">folder of the configuration file</param>
		/// <param name="args">command line arguments</param>
		public void SetExecMode(string appDataPath, string[] args)
		{
			IPMonitor.AppDataPath = appDataPath;
			ipMonitor = new IPMonitor();
			ipMonitor.GetConfig();
			// SetExecMode must run before the form is shown. In "/check" mode the IP is checked
			// here, and Load then closes the form.
			checkOnly = Array.IndexOf(args, "/check") >= 0;
			if( checkOnly )
				ipMonitor.CheckIP();
			else
				propertyGrid.SelectedObject = ipMonitor.config;
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			// Closing in Load, before the window first appears, keeps a "/check" run invisible.
			if( checkOnly )
				Close();
		}

		private void saveButton_Click(object sender, EventArgs e)
		{
			ipMonitor.SetConfig();
		}

		private void checkButton_Click(object sender, EventArgs e)
		{
			ipMonitor.CheckIP();
			// Refresh makes the grid show the new ExternalIP.
			propertyGrid.Refresh();
		}
	}
}
