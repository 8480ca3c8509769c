using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Help > About: the product logo, name and version, and the copyright lines.
    /// </summary>
    public class AboutBoxForm : Form
    {
        public AboutBoxForm()
        {
            PictureBox logo = new PictureBox();
            logo.Image = Program.RM.GetObject("AboutProntoEditProfessionalLogo") as Image;
            logo.SizeMode = PictureBoxSizeMode.AutoSize;
            logo.Location = new Point(12, 12);

            int y = 12 + (logo.Image != null ? logo.Image.Height : 0) + 12;
            AddLine(Program.RM.GetString("MainFormText"), ref y);
            AddLine(Program.RM.GetString("AboutBoxFormlabel1Text") + " " + Application.ProductVersion, ref y);
            AddLine(Program.RM.GetString("AboutBoxFormlabel2Text") + " " + Application.CompanyName, ref y);
            AddLine(Program.RM.GetString("AboutBoxFormlabel3Text"), ref y);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(12, y + 8);

            Controls.Add(logo);
            Controls.Add(okButton);
            AcceptButton = okButton;
            CancelButton = okButton;
            Text = Program.RM.GetString("AboutBoxFormText");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(Math.Max(logo.Width + 24, 320), okButton.Bottom + 12);
        }

        private void AddLine(string text, ref int y)
        {
            System.Windows.Forms.Label line = new System.Windows.Forms.Label();
            line.Text = text;
            line.AutoSize = true;
            line.Location = new Point(12, y);
            Controls.Add(line);
            y += 22;
        }
    }
}
