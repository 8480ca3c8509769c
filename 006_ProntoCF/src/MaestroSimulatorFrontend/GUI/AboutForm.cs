/*
 * Lays out a fixed-size About dialog in code, then fills its title, icon, picture and texts from
 * one product lookup when MaestroProduct is set; until then the title reads just About and the
 * labels are empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MaestroSimulatorFrontend.GUI
{
	/// <summary>
	/// Shows the product brand's About picture, application name and copyright text.
	/// </summary>
	public class AboutForm : Form
	{
		private PictureBox pictureBox;
		private Label nameLabel;
		private Label copyrightLabel;
		private Button okButton;

		public AboutForm()
		{
			pictureBox = new PictureBox();
			nameLabel = new Label();
			copyrightLabel = new Label();
			okButton = new Button();

			pictureBox.SetBounds(12, 12, 120, 60);
			pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			nameLabel.SetBounds(144, 12, 240, 24);
			nameLabel.Font = new Font(Font, FontStyle.Bold);
			copyrightLabel.SetBounds(144, 40, 240, 40);
			okButton.SetBounds(309, 88, 75, 25);
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;

			Controls.AddRange(new Control[] { pictureBox, nameLabel, copyrightLabel, okButton });
			// With the same OK button as accept and cancel button, both Enter and Escape close the
			// dialog.
			AcceptButton = okButton;
			CancelButton = okButton;
			ClientSize = new Size(396, 125);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "About";
		}

		internal MaestroProducts.Product MaestroProduct
		{
			// Write-only, so callers set the product before showing the dialog.
			set
			{
				MaestroProducts.ProductInfo info = MaestroProducts.ProductInfo.GetProductInfo(value);
				Text = "About " + info.ApplicationName;
				Icon = info.Icon;
				pictureBox.Image = info.AboutImage;
				nameLabel.Text = info.ApplicationName;
				copyrightLabel.Text = info.CopyrightText;
			}
		}
	}
}
