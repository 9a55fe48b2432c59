/*
 * Lets a property grid edit a password through a modal dialog. GetEditStyle asks for the modal
 * style, so the grid calls EditValue, which builds a small form with a masked text box and OK and
 * Cancel buttons and shows it through the grid's editor service.
 */
namespace MellaVio.UIcomp
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Modal password editor: a dialog with a masked text box, OK and Cancel.
	/// OK gives the typed password, Cancel keeps the old one.
	/// </summary>
	public class PasswordUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The dialog is shown through this service rather than on its own, so the grid owns it
			// while it is open.
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			using( Form dialog = new Form() )
			{
				TextBox password = new TextBox();
				Button ok = new Button();
				Button cancel = new Button();

				dialog.Text = "Password";
				dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				dialog.ClientSize = new System.Drawing.Size(260, 70);
				password.PasswordChar = '*';
				password.SetBounds(10, 10, 240, 20);
				ok.Text = "OK";
				// Setting DialogResult on the buttons closes the dialog with that result, so they
				// need no click handlers.
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(94, 40, 75, 23);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(175, 40, 75, 23);
				dialog.Controls.AddRange(new Control[] { password, ok, cancel });
				// Enter then acts as OK and Escape as Cancel.
				dialog.AcceptButton = ok;
				dialog.CancelButton = cancel;

				// Any text is taken on OK, even an empty one, which returns "" as the new
				// password.
				if( edSvc.ShowDialog(dialog) == DialogResult.OK )
					return password.Text;
			}
			// Cancel, or closing the dialog, returns the old value unchanged.
			return value;
		}
	}
}
