/*
 * A Windows Forms dialog that turns user-entered RC5, RC5x, RC6 mode 0, RC6A or RC-MM parameters
 * into an IR code. The constructor shows one of two panels. The matching OK handler replaces empty
 * fields with 0, checks the value ranges and on failure sets cancelClosing, so the FormClosing
 * handler keeps the dialog open. On success the handler fills the shared learnedCode buffer,
 * builds a display name and calls SetIRCode, which writes the buffer as hex words and parses them
 * into rcCode. After the dialog closes, the caller reads the result through GetDefinedIR.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Form to define RC56 or RCMM codes
    /// </summary>
    public class RC56MMDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Chosen by the caller at construction; decides which input panel is visible and which OK
        /// and Cancel buttons the form uses.
        /// </summary>
        public enum RCMode
        {
            RC56,
            RCMM
        }

        /// <summary>
        /// Values stored in learnedCode.details for each RC5/RC6 variant; SetIRCode writes that
        /// field as the first hex word of the code string.
        /// </summary>
        private const ushort RC5_CODE = 0x5000;     // RC5
        private const ushort RC5E_CODE = 0x5001;    // RC5X
        private const ushort RC60_CODE = 0x6000;    // RC6 mode 0
        /// <summary>
        /// Threshold for the RC6A customer code: values of 32768 (0x8000) or more select the HIGH
        /// details value, smaller ones the LOW value.
        /// </summary>
        private const uint RC6A_HIGH_CUSTOMERID= 0x8000;
        private const ushort RC6A_CODE_HIGH_CUSTOMERID= 0x626A;// RC6 Customer Mode for HIGH CUSTOMER ID
        private const ushort RC6A_CODE_LOW_CUSTOMERID = 0x606A;// RC6 Customer Mode for LOW CUSTOMER ID
        private const ushort RC6_ZERO = 0x0100;
        private const ushort RC6_ONE = 0x0001;
        private const ushort RC6_ALL_ONES = 0x0101;
        private const ushort RC6_ALL_ZEROS = 0x0000;
        private const ushort SHORT_MAX = 127;
        /// <summary>
        /// Working buffer shared by both OK handlers, Encode and SetIRCode; it lives as long as the
        /// dialog, so each OK click overwrites only the fields it sets.
        /// </summary>
        private LearnedIrCode learnedCode = new LearnedIrCode();
        /// <summary>
        /// Created on first use in SetIRCode and disposed in GetDefinedIR after its content is
        /// copied out.
        /// </summary>
        private BasicIrCode rcCode;

        private string irCodeName = string.Empty;
        /// <summary>
        /// Set only by SetIRCode, from whether rcCode accepted the generated string; GetDefinedIR
        /// returns nothing unless it is true.
        /// </summary>
        private bool validCode = false;
        /// <summary>
        /// Raised by an OK handler when validation fails, so the close triggered by the OK button's
        /// DialogResult is cancelled; the FormClosing handler clears it again.
        /// </summary>
        private bool cancelClosing = false;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlRCMM;
        private System.Windows.Forms.Label lblRCMMModeRange;
        private System.Windows.Forms.Label lblRCMMAddressRange;
        private System.Windows.Forms.Label lblRCMMDataRange;
        private System.Windows.Forms.Label lblRCMMData;
        private System.Windows.Forms.Label lblRCMMAddress;
        private System.Windows.Forms.Label lblRCMMMode;
        private System.Windows.Forms.Label lblRCMMTitle;
        private System.Windows.Forms.Panel pnlRC56;
        private System.Windows.Forms.Label lblSystemRange;
        private System.Windows.Forms.Label lblCommandRange;
        private System.Windows.Forms.Label lblRC56DataRange;
        private System.Windows.Forms.Label lblData;
        private System.Windows.Forms.Label lblCommand;
        private System.Windows.Forms.Label lblSystem;
        private System.Windows.Forms.Label lblCustomerCode;
        private System.Windows.Forms.Panel pnlRC561;
        private System.Windows.Forms.Button btnRCMMCancel;
        private System.Windows.Forms.Button btnRCMMOK;
        private System.Windows.Forms.Button btnRC56Cancel;
        private System.Windows.Forms.Button btnRC56OK;
        private Zentevik.Pronto.Controls.NumericTextBoxControl txtRCMMData;
        private Zentevik.Pronto.Controls.NumericTextBoxControl txtRCMMAddress;
        private Zentevik.Pronto.Controls.NumericTextBoxControl txtRCMMMode;
        private Zentevik.Pronto.Controls.NumericTextBoxControl txtRC56Data;
        private Zentevik.Pronto.Controls.NumericTextBoxControl txtRC56Command;
        private Zentevik.Pronto.Controls.NumericTextBoxControl txtRC56System;
        private Zentevik.Pronto.Controls.NumericTextBoxControl txtRC56CustomerCode;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rdbRC6A;
        private System.Windows.Forms.RadioButton rdbRC5;
        private System.Windows.Forms.RadioButton rdbRC5x;
        private System.Windows.Forms.RadioButton rdbRC6;
        private System.Windows.Forms.Label lblCustomerCodeRange;

      /// <summary>
      /// The radio button is either in RC56 or RCMM mode
      /// </summary>
      /// <param name="mode"></param>
      public RC56MMDialog(RCMode mode)
        {
            // Must run first, because the lines below use the panels and buttons it creates.
            InitializeComponent();
            if (mode == RCMode.RC56)
            {
                // Both outer panels sit at the same position, so exactly one is shown; pnlRC561
                // holds the variant radio buttons, pnlRC56 and the RC5/RC6 buttons.
                pnlRC561.Visible = true;
                pnlRCMM.Visible = false;
                // Enter and Escape are routed to the buttons of the visible panel.
                this.AcceptButton = this.btnRC56OK;
                this.CancelButton = this.btnRC56Cancel;
            }
            else // (mode == RCMode.RCMM)
            {
                pnlRC561.Visible = false;
                pnlRCMM.Visible = true;
                this.AcceptButton = this.btnRCMMOK;
                this.CancelButton = this.btnRCMMCancel;
            }
        }

      /// <summary>
      /// Return the IR name as given by user input. If it is invalid, name is empty and false is returned.
      /// </summary>
      /// <param name="name"></param>
      /// <param name="basicIrCode"></param>
      /// <returns></returns>
      public bool GetDefinedIR(out string name, ref BasicIrCode basicIrCode)
        {

            // The out parameter must be assigned on every path, so it starts empty and stays empty
            // when no valid code exists.
            name = "";
            if (validCode)
            {
                // copy from inner member to parent's point instead of allowing parent to hook at inner member
                name = irCodeName;
                // basicIrCode is dereferenced, so the caller must pass an existing instance;
                // rcCode is never null here because SetIRCode creates it before it sets validCode.
                basicIrCode.CopyFrom(rcCode);

                if (rcCode != null)
                {
                    // After disposal the copied data lives only in the caller's basicIrCode.
                    rcCode.Dispose();
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validate RC56 inputs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRC56OK_Click(object sender, System.EventArgs e)
        {
            string strError = "";
            // One slot per field check; an empty string means the check passed.
            string[] rett = new string[3];

            // Empty fields become "0" because Convert.ToInt32 and ushort.Parse below throw on an
            // empty string.
            if (txtRC56CustomerCode.Text == "")
                txtRC56CustomerCode.Text = "0";
            if (txtRC56System.Text == "")
                txtRC56System.Text = "0";
            if (txtRC56Command.Text == "")
                txtRC56Command.Text = "0";
            if (txtRC56Data.Text == "")
                txtRC56Data.Text = "0";

            // Validation
            if (rdbRC5.Checked == true)
            {
                rett[0] = DataValidation(2);
                rett[1] = DataValidation(3);
                rett[2] = "";
            }
            else if (rdbRC5x.Checked == true)
            {
                rett[0] = DataValidation(2);
                rett[1] = DataValidation(3);
                rett[2] = DataValidation(4);
            }
            else if (rdbRC6.Checked == true)
            {
                rett[0] = DataValidation(5);
                rett[1] = DataValidation(6);
                rett[2] = "";
            }
            else if (rdbRC6A.Checked == true)
            {
                rett[0] = DataValidation(1);
                rett[1] = DataValidation(7);
                rett[2] = DataValidation(6);
            }

            // Messages are joined with newlines and Trim drops the leading newline left when the
            // first check passed, e.g. {"", "Command…", ""} gives "\nCommand…", which is shown as
            // "Command…".
            if (rett[0] != "" || rett[1] != "" || rett[2] != "")
            {
                if (rett[0] != "")
                {
                    strError = rett[0];
                }
                if (rett[1] != "")
                {
                    strError = strError + "\n" + rett[1];
                }
                if (rett[2] != "")
                {
                    strError = strError + "\n" + rett[2];
                }

                MessageBox.Show(strError.Trim());
                // Keeps the form open despite the OK button's DialogResult so the user can correct
                // the input.
                cancelClosing = true;
                return;
            }

            // Generate IR code
            if (rdbRC5.Checked == true)
            {
                // The name lists the entered values in field order, e.g. system 5 and command 12
                // give "RC5 5 12".
                irCodeName = string.Format("RC5 {0} {1}", txtRC56System.Text, txtRC56Command.Text);
                learnedCode.details = RC5_CODE;
            }
            else if (rdbRC5x.Checked == true)
            {
                irCodeName = string.Format("RC5x {0} {1} {2}", txtRC56System.Text, txtRC56Command.Text, txtRC56Data.Text);
                learnedCode.details = RC5E_CODE;
            }
            else if (rdbRC6.Checked == true)
            {
                irCodeName = string.Format("RC6 {0} {1}", txtRC56System.Text, txtRC56Command.Text);
                learnedCode.details = RC60_CODE;
            }
            else if (rdbRC6A.Checked == true)
            {
                irCodeName = string.Format("RC6A {0} {1} {2}", txtRC56CustomerCode.Text, txtRC56System.Text, txtRC56Command.Text);
                // Validation allows only 0-127 or 32768-65535 here, so e.g. 40000 selects the HIGH
                // details value and 100 the LOW one.
                if (Convert.ToUInt32(txtRC56CustomerCode.Text) >= RC6A_HIGH_CUSTOMERID)
                    learnedCode.details = RC6A_CODE_HIGH_CUSTOMERID;
                else
                    learnedCode.details = RC6A_CODE_LOW_CUSTOMERID;
            }

            // repeatCtr controls how many data words SetIRCode writes: 2*(0+2)=4 for RC5x and
            // RC6A, but 2*(0+1)=2 for RC5 and RC6, so only data[0] and data[1] are emitted for
            // those.
            learnedCode.carrier = 0;
            learnedCode.onceCtr = 0;
            if ((rdbRC5x.Checked == true) || (rdbRC6A.Checked == true))
                learnedCode.repeatCtr = 2;
            else
                learnedCode.repeatCtr = 1;
            // RC6A ends up with data[0]=system, data[1]=command and data[2]=customer code; the
            // other variants keep system and command in data[0] and data[1].
            if (rdbRC6A.Checked == true)
            {
                learnedCode.data[2] = ushort.Parse(txtRC56CustomerCode.Text);
                learnedCode.data[0] = ushort.Parse(txtRC56System.Text);
            }
            else
            {
                learnedCode.data[0] = ushort.Parse(txtRC56System.Text);
                learnedCode.data[1] = ushort.Parse(txtRC56Command.Text);
            }
            // For RC5x the third word is the data field; RC6A fills its command here because its
            // first branch set only data[0] and data[2].
            if (rdbRC5x.Checked == true)
            {
                learnedCode.data[2] = ushort.Parse(txtRC56Data.Text);
            }
            else if (rdbRC6A.Checked == true)
            {
                learnedCode.data[1] = ushort.Parse(txtRC56Command.Text);
            }
            else
            {
                learnedCode.data[2] = 0;
            }
            // The fourth word is zero in all variants; only RC5x and RC6A emit it.
            learnedCode.data[3] = 0;

            this.SetIRCode();
        }
      

      /// <summary>
      /// Validate RCMM inputs
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void btnRCMMOK_Click(object sender, System.EventArgs e)
        {
            if (txtRCMMMode.Text == "")
                txtRCMMMode.Text = "0";
            if (txtRCMMAddress.Text == "")
                txtRCMMAddress.Text = "0";
            if (txtRCMMData.Text == "")
                txtRCMMData.Text = "0";

            // Code validation
            string strError = null;
            // The first failing field gets focus: the mode check focuses unconditionally because
            // it runs first, and later checks focus only while strError is still null.
            if (Convert.ToInt32(txtRCMMMode.Text) > 3)
            {
                strError += "Mode value must be within the range [0 - 3]\n";
                this.txtRCMMMode.Focus();
            }
            if (Convert.ToInt32(txtRCMMAddress.Text) > 3)
            {
                if (strError == null)
                    this.txtRCMMAddress.Focus();
                strError += "Address value must be within the range [0 - 3]\n";
            }
            if (Convert.ToInt32(txtRCMMData.Text) > 255)
            {
                if (strError == null)
                    this.txtRCMMData.Focus();
                strError += "Data value must be within the range [0 - 255]";
            }
            if (strError != null)
            {
                MessageBox.Show(strError);
                cancelClosing = true;
                return;
            }

            // Generate IR code
            byte Mode = 0;
            byte Address = 0;
            byte Data = 0;
            // Safe to parse as byte because validation has capped the values at 3, 3 and 255.
            Mode = byte.Parse(txtRCMMMode.Text);
            Address = byte.Parse(txtRCMMAddress.Text);
            Data = byte.Parse(txtRCMMData.Text);
            // Encode fills learnedCode with the pulse table; the name then lists the three values,
            // e.g. "RC-MM 1 2 200".
            Encode(Mode, Address, Data);
            irCodeName = string.Format("RC-MM {0} {1} {2}", Mode, Address, Data);

            this.SetIRCode();
        }

        /// <summary>
        /// All four radio buttons share this handler; it reads which button is checked rather than
        /// the sender, so the labels and enabled fields follow the current selection. The range
        /// texts mirror the limits in DataValidation.
        /// </summary>
        private void rdbRC56_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rdbRC5.Checked == true)
            {
                lblCommandRange.Text = "[0-127]";
                lblSystemRange.Text = "[0-31]";
                txtRC56CustomerCode.Enabled = false;
                txtRC56Data.Enabled = false;
                lblRC56DataRange.Visible = false;
                lblCustomerCodeRange.Visible = false;
            }
            else if (rdbRC5x.Checked == true)
            {
                lblCommandRange.Text = "[0-127]";
                lblSystemRange.Text = "[0-31]";
                txtRC56Data.Enabled = true;
                lblRC56DataRange.Visible = true;
                txtRC56CustomerCode.Enabled = false;
                lblCustomerCodeRange.Visible = false;
            }
            else if (rdbRC6.Checked == true)
            {
                lblCommandRange.Text = "[0-255]";
                lblSystemRange.Text = "[0-255]";
                txtRC56CustomerCode.Enabled = false;
                txtRC56Data.Enabled = false;
                lblRC56DataRange.Visible = false;
                lblCustomerCodeRange.Visible = false;
            }
            else if (rdbRC6A.Checked == true)
            {
                lblCommandRange.Text = "[0-255]";
                lblSystemRange.Text = "[0-127]";
                txtRC56Data.Enabled = false;
                lblRC56DataRange.Visible = false;
                txtRC56CustomerCode.Enabled = true;
                lblCustomerCodeRange.Visible = true;
                // Shows both customer-code ranges that DataValidation case 1 accepts.
                lblCustomerCodeRange.Text = "[0-127]\n[32768-65535]";
            }
        }

        private void Form_Close(object sender, System.EventArgs e)
        {
            // Both Cancel buttons use this handler; it closes whichever form Form.ActiveForm
            // reports.
            Form Form = Form.ActiveForm;
            Form.Close();
        }

        private void RC56MMDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing the flag right after it is used means only the close that follows a failed
            // validation is cancelled; later closes by Cancel or the title bar proceed.
            e.Cancel = cancelClosing;
            cancelClosing = false;
        }

        /// <summary>
        /// Sets the IRCode in order to simulate the code
        /// </summary>
        private void SetIRCode()
        {
            string tempSting; // temp string
            string tempLine; // temp line string

            int j = 0;
            // The header is four 4-digit hex words (details, carrier, onceCtr, repeatCtr), e.g.
            // RC5 gives "5000 0000 0000 0001".
            tempSting = string.Format("{0,4:X4} {1,4:X4} {2,4:X4} {3,4:X4}", learnedCode.details, learnedCode.carrier, learnedCode.onceCtr, learnedCode.repeatCtr);

            // 2*(onceCtr+repeatCtr) data words follow, capped at 512. RC5 with system 5 and
            // command 12 appends " 0005 000C"; RC-MM (8+0) appends 16 words.
            j = Min(512, 2 * (learnedCode.onceCtr + learnedCode.repeatCtr));
            for (int i = 0; i < j; i++)
            {
                tempLine = string.Format(" {0,4:X4}", learnedCode.data[i]);
                tempSting = tempSting + tempLine;
            }
            // Reused across OK clicks; only the first successful validation creates it.
            if (rcCode == null)
            {
                rcCode = new BasicIrCode();
            }

            // Whether rcCode accepts the string decides validCode, and so whether GetDefinedIR
            // yields anything.
            if (rcCode.FromString(tempSting))
            {
                validCode = true;
            }
            else
            {
                validCode = false;
            }
        }

        /// <summary>
        /// Validates the Data input
        /// </summary>
        /// <param name="p"></param>
        /// <returns>string error</returns>
        private string DataValidation(int p)
        {
            // p selects one field check; an empty result means the value is in range or p is
            // unknown. Only upper bounds are tested, and Convert.ToInt32 throws on text that is
            // not an integer.
            string strError = "";
            switch (p)
            {
                case 1:
                    // Accepts 0-127 and 32768-65535: e.g. 200 falls in the gap and fails, 32768
                    // passes and 70000 fails.
                    if ((Convert.ToInt32(txtRC56CustomerCode.Text) > 127 && Convert.ToInt32(txtRC56CustomerCode.Text) < 32768) || (Convert.ToInt32(txtRC56CustomerCode.Text) > 65535))
                    {
                        strError = "Customer Code value of RC6 code must be within [0 - 127] or [32768 - 65535]";
                    }
                    break;

                case 2:
                    if (Convert.ToInt32(txtRC56System.Text) > 31)
                    {
                        strError = "System value of RC5 code must be within the range [0 - 31]";
                    }
                    break;

                case 3:
                    if (Convert.ToInt32(txtRC56Command.Text) > 127)
                    {
                        strError = "Command value of RC5 code must be within the range [0 - 127]";
                    }
                    break;

                case 4:
                    if (Convert.ToInt32(txtRC56Data.Text) > 63)
                    {
                        strError = "Data value of RC5x code must be within the range [0 - 63]";
                    }
                    break;

                case 5:
                    if (Convert.ToInt32(txtRC56System.Text) > 255)
                    {
                        strError = "System value of RC6 code must be within the range [0 - 255]";
                    }
                    break;

                case 6:
                    if (Convert.ToInt32(txtRC56Command.Text) > 255)
                    {
                        strError = "Command value of RC6 code must be within the range [0 - 255]";
                    }
                    break;

                case 7:
                    if (Convert.ToInt32(txtRC56System.Text) > 127)
                    {
                        strError = "System value of RC6A code must be within the range [0 - 127]";
                    }
                    break;

                default:
                    break;
            }
            return strError;
        }

        /// <summary>
        /// Minimum of Operands
        /// </summary>
        /// <param name="Op1"></param>
        /// <param name="Op2"></param>
        /// <returns></returns>
        private int Min(int Op1, int Op2)
        {
            // Used by SetIRCode to cap the number of data words at 512.
            if (Op1 < Op2)
                return Op1;
            else
                return Op2;
        }

        /// <summary>
        /// Maximum of Operands
        /// </summary>
        /// <param name="Op1"></param>
        /// <param name="Op2"></param>
        /// <returns></returns>
        private int Max(int Op1, int Op2)
        {
            if (Op1 > Op2)
                return Op1;
            else
                return Op2;
        }

        /// <summary>
        /// OnTime
        /// </summary>
        /// <param name="Op"></param>
        /// <returns></returns>
        private int OnTime(int Op)
        {
            // Returns 6 whatever Op is; Encode uses it as the first word of every two-bit symbol.
            return 3 * 2;
        }

        /// <summary>
        /// OffTime
        /// </summary>
        /// <param name="Op"></param>
        /// <returns></returns>
        private int OffTime(int Op)
        {
            // The second word of a symbol grows with its two-bit value: Op 0 to 3 gives 10, 16, 22
            // or 28.
            return 2 * 5 + 3 * 2 * Op;
        }

        /// <summary>
        /// Generates the IR code@basic work details given the input.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="address"></param>
        /// <param name="LearnData"></param>
        private void Encode(Byte mode, Byte address, Byte LearnData)
        {
            // Write index for the fixed leading words; after the six writes below it stands at 6,
            // where the data symbols begin.
            short numCode = 0;

            numCode = 0;

            learnedCode.details = 0;
            learnedCode.carrier = 115;
            // 8 once-pairs make SetIRCode emit data[0] through data[15], which is exactly what
            // this method fills.
            learnedCode.onceCtr = 2 * 4; // header(4) + completed data(4)
            learnedCode.repeatCtr = 0;
            // Header pair (15, 10), then one OnTime/OffTime pair each for mode and address.
            learnedCode.data[numCode++] = 15; // on
            learnedCode.data[numCode++] = 2 * 5; // off
            learnedCode.data[numCode++] = (ushort)(OnTime(mode));
            learnedCode.data[numCode++] = (ushort)(OffTime(mode));
            learnedCode.data[numCode++] = (ushort)(OnTime(address));
            learnedCode.data[numCode++] = (ushort)(OffTime(address));
            // The data byte is encoded as four two-bit symbols written backwards from index 13, so
            // the lowest pair lands in data[12..13] and the highest in data[6..7]. E.g. 200 splits
            // low-first into 0, 2, 0, 3, giving data[6..13] = 6,28,6,10,6,22,6,10.
            short i = (13);
            for (short j = 0; j < 4; j++)
            {
                learnedCode.data[i--] = (ushort)(OffTime(LearnData & 0x3));
                learnedCode.data[i--] = (ushort)(OnTime(LearnData & 0x3));
                LearnData >>= 2;
            }
            // Closing pair after the last data symbol fills the last two of the 16 words.
            learnedCode.data[14] = (ushort)(2 * 3);
            learnedCode.data[15] = 122;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                {
                    // components holds designer-created parts that need disposal along with the
                    // form.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the OK buttons carry DialogResult.OK, so a click closes the modal
        /// dialog unless FormClosing cancels it; the Cancel buttons go to Form_Close, the radio
        /// buttons to rdbRC56_CheckedChanged, and FormClosing to the handler that reads
        /// cancelClosing.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlRCMM = new System.Windows.Forms.Panel();
            this.txtRCMMData = new Zentevik.Pronto.Controls.NumericTextBoxControl();
            this.txtRCMMAddress = new Zentevik.Pronto.Controls.NumericTextBoxControl();
            this.txtRCMMMode = new Zentevik.Pronto.Controls.NumericTextBoxControl();
            this.btnRCMMCancel = new System.Windows.Forms.Button();
            this.btnRCMMOK = new System.Windows.Forms.Button();
            this.lblRCMMModeRange = new System.Windows.Forms.Label();
            this.lblRCMMAddressRange = new System.Windows.Forms.Label();
            this.lblRCMMDataRange = new System.Windows.Forms.Label();
            this.lblRCMMData = new System.Windows.Forms.Label();
            this.lblRCMMAddress = new System.Windows.Forms.Label();
            this.lblRCMMMode = new System.Windows.Forms.Label();
            this.lblRCMMTitle = new System.Windows.Forms.Label();
            this.pnlRC56 = new System.Windows.Forms.Panel();
            this.lblCustomerCodeRange = new System.Windows.Forms.Label();
            this.txtRC56Data = new Zentevik.Pronto.Controls.NumericTextBoxControl();
            this.txtRC56Command = new Zentevik.Pronto.Controls.NumericTextBoxControl();
            this.txtRC56System = new Zentevik.Pronto.Controls.NumericTextBoxControl();
            this.txtRC56CustomerCode = new Zentevik.Pronto.Controls.NumericTextBoxControl();
            this.lblSystemRange = new System.Windows.Forms.Label();
            this.lblCommandRange = new System.Windows.Forms.Label();
            this.lblRC56DataRange = new System.Windows.Forms.Label();
            this.lblData = new System.Windows.Forms.Label();
            this.lblCommand = new System.Windows.Forms.Label();
            this.lblSystem = new System.Windows.Forms.Label();
            this.lblCustomerCode = new System.Windows.Forms.Label();
            this.pnlRC561 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rdbRC6A = new System.Windows.Forms.RadioButton();
            this.rdbRC5 = new System.Windows.Forms.RadioButton();
            this.rdbRC5x = new System.Windows.Forms.RadioButton();
            this.rdbRC6 = new System.Windows.Forms.RadioButton();
            this.btnRC56Cancel = new System.Windows.Forms.Button();
            this.btnRC56OK = new System.Windows.Forms.Button();
            this.pnlRCMM.SuspendLayout();
            this.pnlRC56.SuspendLayout();
            this.pnlRC561.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlRCMM
            // 
            this.pnlRCMM.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlRCMM.Controls.Add(this.txtRCMMData);
            this.pnlRCMM.Controls.Add(this.txtRCMMAddress);
            this.pnlRCMM.Controls.Add(this.txtRCMMMode);
            this.pnlRCMM.Controls.Add(this.btnRCMMCancel);
            this.pnlRCMM.Controls.Add(this.btnRCMMOK);
            this.pnlRCMM.Controls.Add(this.lblRCMMModeRange);
            this.pnlRCMM.Controls.Add(this.lblRCMMAddressRange);
            this.pnlRCMM.Controls.Add(this.lblRCMMDataRange);
            this.pnlRCMM.Controls.Add(this.lblRCMMData);
            this.pnlRCMM.Controls.Add(this.lblRCMMAddress);
            this.pnlRCMM.Controls.Add(this.lblRCMMMode);
            this.pnlRCMM.Controls.Add(this.lblRCMMTitle);
            this.pnlRCMM.Location = new System.Drawing.Point(3, 3);
            this.pnlRCMM.Name = "pnlRCMM";
            this.pnlRCMM.Padding = new System.Windows.Forms.Padding(3);
            this.pnlRCMM.Size = new System.Drawing.Size(283, 213);
            this.pnlRCMM.TabIndex = 3;
            // 
            // txtRCMMData
            // 
            this.txtRCMMData.Location = new System.Drawing.Point(81, 127);
            this.txtRCMMData.MaxLength = 3;
            this.txtRCMMData.Name = "txtRCMMData";
            this.txtRCMMData.Size = new System.Drawing.Size(100, 20);
            this.txtRCMMData.TabIndex = 7;
            this.txtRCMMData.Text = "0";
            // 
            // txtRCMMAddress
            // 
            this.txtRCMMAddress.Location = new System.Drawing.Point(81, 89);
            this.txtRCMMAddress.MaxLength = 1;
            this.txtRCMMAddress.Name = "txtRCMMAddress";
            this.txtRCMMAddress.Size = new System.Drawing.Size(100, 20);
            this.txtRCMMAddress.TabIndex = 5;
            this.txtRCMMAddress.Text = "0";
            // 
            // txtRCMMMode
            // 
            this.txtRCMMMode.Location = new System.Drawing.Point(81, 51);
            this.txtRCMMMode.MaxLength = 1;
            this.txtRCMMMode.Name = "txtRCMMMode";
            this.txtRCMMMode.Size = new System.Drawing.Size(100, 20);
            this.txtRCMMMode.TabIndex = 3;
            this.txtRCMMMode.Text = "0";
            // 
            // btnRCMMCancel
            // 
            this.btnRCMMCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnRCMMCancel.Location = new System.Drawing.Point(199, 177);
            this.btnRCMMCancel.Name = "btnRCMMCancel";
            this.btnRCMMCancel.Size = new System.Drawing.Size(75, 23);
            this.btnRCMMCancel.TabIndex = 9;
            this.btnRCMMCancel.Text = "Cancel";
            this.btnRCMMCancel.UseVisualStyleBackColor = true;
            this.btnRCMMCancel.Click += new System.EventHandler(this.Form_Close);
            // 
            // btnRCMMOK
            // 
            this.btnRCMMOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRCMMOK.Location = new System.Drawing.Point(122, 177);
            this.btnRCMMOK.Name = "btnRCMMOK";
            this.btnRCMMOK.Size = new System.Drawing.Size(75, 23);
            this.btnRCMMOK.TabIndex = 8;
            this.btnRCMMOK.Text = "OK";
            this.btnRCMMOK.UseVisualStyleBackColor = true;
            this.btnRCMMOK.Click += new System.EventHandler(this.btnRCMMOK_Click);
            // 
            // lblRCMMModeRange
            // 
            this.lblRCMMModeRange.AutoSize = true;
            this.lblRCMMModeRange.Location = new System.Drawing.Point(185, 55);
            this.lblRCMMModeRange.Name = "lblRCMMModeRange";
            this.lblRCMMModeRange.Size = new System.Drawing.Size(28, 13);
            this.lblRCMMModeRange.TabIndex = 10;
            this.lblRCMMModeRange.Text = "[0-3]";
            // 
            // lblRCMMAddressRange
            // 
            this.lblRCMMAddressRange.AutoSize = true;
            this.lblRCMMAddressRange.Location = new System.Drawing.Point(185, 93);
            this.lblRCMMAddressRange.Name = "lblRCMMAddressRange";
            this.lblRCMMAddressRange.Size = new System.Drawing.Size(28, 13);
            this.lblRCMMAddressRange.TabIndex = 9;
            this.lblRCMMAddressRange.Text = "[0-3]";
            // 
            // lblRCMMDataRange
            // 
            this.lblRCMMDataRange.AutoSize = true;
            this.lblRCMMDataRange.Location = new System.Drawing.Point(185, 131);
            this.lblRCMMDataRange.Name = "lblRCMMDataRange";
            this.lblRCMMDataRange.Size = new System.Drawing.Size(40, 13);
            this.lblRCMMDataRange.TabIndex = 5;
            this.lblRCMMDataRange.Text = "[0-255]";
            // 
            // lblRCMMData
            // 
            this.lblRCMMData.AutoSize = true;
            this.lblRCMMData.Location = new System.Drawing.Point(34, 130);
            this.lblRCMMData.Name = "lblRCMMData";
            this.lblRCMMData.Size = new System.Drawing.Size(30, 13);
            this.lblRCMMData.TabIndex = 6;
            this.lblRCMMData.Text = "Data";
            // 
            // lblRCMMAddress
            // 
            this.lblRCMMAddress.AutoSize = true;
            this.lblRCMMAddress.Location = new System.Drawing.Point(34, 93);
            this.lblRCMMAddress.Name = "lblRCMMAddress";
            this.lblRCMMAddress.Size = new System.Drawing.Size(45, 13);
            this.lblRCMMAddress.TabIndex = 4;
            this.lblRCMMAddress.Text = "Address";
            // 
            // lblRCMMMode
            // 
            this.lblRCMMMode.AutoSize = true;
            this.lblRCMMMode.Location = new System.Drawing.Point(34, 54);
            this.lblRCMMMode.Name = "lblRCMMMode";
            this.lblRCMMMode.Size = new System.Drawing.Size(34, 13);
            this.lblRCMMMode.TabIndex = 2;
            this.lblRCMMMode.Text = "Mode";
            // 
            // lblRCMMTitle
            // 
            this.lblRCMMTitle.AutoSize = true;
            this.lblRCMMTitle.Location = new System.Drawing.Point(7, 15);
            this.lblRCMMTitle.Name = "lblRCMMTitle";
            this.lblRCMMTitle.Size = new System.Drawing.Size(219, 13);
            this.lblRCMMTitle.TabIndex = 1;
            this.lblRCMMTitle.Text = "Define any basic mode (12 bit) RC-MM code.";
            // 
            // pnlRC56
            // 
            this.pnlRC56.Controls.Add(this.lblCustomerCodeRange);
            this.pnlRC56.Controls.Add(this.txtRC56Data);
            this.pnlRC56.Controls.Add(this.txtRC56Command);
            this.pnlRC56.Controls.Add(this.txtRC56System);
            this.pnlRC56.Controls.Add(this.txtRC56CustomerCode);
            this.pnlRC56.Controls.Add(this.lblSystemRange);
            this.pnlRC56.Controls.Add(this.lblCommandRange);
            this.pnlRC56.Controls.Add(this.lblRC56DataRange);
            this.pnlRC56.Controls.Add(this.lblData);
            this.pnlRC56.Controls.Add(this.lblCommand);
            this.pnlRC56.Controls.Add(this.lblSystem);
            this.pnlRC56.Controls.Add(this.lblCustomerCode);
            this.pnlRC56.Location = new System.Drawing.Point(4, 90);
            this.pnlRC56.Name = "pnlRC56";
            this.pnlRC56.Size = new System.Drawing.Size(273, 166);
            this.pnlRC56.TabIndex = 1;
            // 
            // lblCustomerCodeRange
            // 
            this.lblCustomerCodeRange.Location = new System.Drawing.Point(192, 8);
            this.lblCustomerCodeRange.Name = "lblCustomerCodeRange";
            this.lblCustomerCodeRange.Size = new System.Drawing.Size(77, 33);
            this.lblCustomerCodeRange.TabIndex = 11;
            this.lblCustomerCodeRange.Text = "[0-31]";
            this.lblCustomerCodeRange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtRC56Data
            // 
            this.txtRC56Data.Location = new System.Drawing.Point(87, 129);
            this.txtRC56Data.MaxLength = 2;
            this.txtRC56Data.Name = "txtRC56Data";
            this.txtRC56Data.Size = new System.Drawing.Size(100, 20);
            this.txtRC56Data.TabIndex = 7;
            this.txtRC56Data.Text = "0";
            // 
            // txtRC56Command
            // 
            this.txtRC56Command.Location = new System.Drawing.Point(87, 91);
            this.txtRC56Command.MaxLength = 3;
            this.txtRC56Command.Name = "txtRC56Command";
            this.txtRC56Command.Size = new System.Drawing.Size(100, 20);
            this.txtRC56Command.TabIndex = 5;
            this.txtRC56Command.Text = "0";
            // 
            // txtRC56System
            // 
            this.txtRC56System.Location = new System.Drawing.Point(87, 53);
            this.txtRC56System.MaxLength = 3;
            this.txtRC56System.Name = "txtRC56System";
            this.txtRC56System.Size = new System.Drawing.Size(100, 20);
            this.txtRC56System.TabIndex = 3;
            this.txtRC56System.Text = "0";
            // 
            // txtRC56CustomerCode
            // 
            this.txtRC56CustomerCode.Location = new System.Drawing.Point(87, 15);
            this.txtRC56CustomerCode.MaxLength = 5;
            this.txtRC56CustomerCode.Name = "txtRC56CustomerCode";
            this.txtRC56CustomerCode.Size = new System.Drawing.Size(100, 20);
            this.txtRC56CustomerCode.TabIndex = 1;
            this.txtRC56CustomerCode.Text = "0";
            // 
            // lblSystemRange
            // 
            this.lblSystemRange.AutoSize = true;
            this.lblSystemRange.Location = new System.Drawing.Point(192, 57);
            this.lblSystemRange.Name = "lblSystemRange";
            this.lblSystemRange.Size = new System.Drawing.Size(34, 13);
            this.lblSystemRange.TabIndex = 10;
            this.lblSystemRange.Text = "[0-31]";
            // 
            // lblCommandRange
            // 
            this.lblCommandRange.AutoSize = true;
            this.lblCommandRange.Location = new System.Drawing.Point(192, 95);
            this.lblCommandRange.Name = "lblCommandRange";
            this.lblCommandRange.Size = new System.Drawing.Size(40, 13);
            this.lblCommandRange.TabIndex = 9;
            this.lblCommandRange.Text = "[0-127]";
            // 
            // lblRC56DataRange
            // 
            this.lblRC56DataRange.AutoSize = true;
            this.lblRC56DataRange.Location = new System.Drawing.Point(192, 133);
            this.lblRC56DataRange.Name = "lblRC56DataRange";
            this.lblRC56DataRange.Size = new System.Drawing.Size(34, 13);
            this.lblRC56DataRange.TabIndex = 5;
            this.lblRC56DataRange.Text = "[0-63]";
            // 
            // lblData
            // 
            this.lblData.AutoSize = true;
            this.lblData.Location = new System.Drawing.Point(3, 133);
            this.lblData.Name = "lblData";
            this.lblData.Size = new System.Drawing.Size(30, 13);
            this.lblData.TabIndex = 6;
            this.lblData.Text = "Data";
            // 
            // lblCommand
            // 
            this.lblCommand.AutoSize = true;
            this.lblCommand.Location = new System.Drawing.Point(3, 95);
            this.lblCommand.Name = "lblCommand";
            this.lblCommand.Size = new System.Drawing.Size(54, 13);
            this.lblCommand.TabIndex = 4;
            this.lblCommand.Text = "Command";
            // 
            // lblSystem
            // 
            this.lblSystem.AutoSize = true;
            this.lblSystem.Location = new System.Drawing.Point(3, 57);
            this.lblSystem.Name = "lblSystem";
            this.lblSystem.Size = new System.Drawing.Size(41, 13);
            this.lblSystem.TabIndex = 2;
            this.lblSystem.Text = "System";
            // 
            // lblCustomerCode
            // 
            this.lblCustomerCode.AutoSize = true;
            this.lblCustomerCode.Location = new System.Drawing.Point(3, 19);
            this.lblCustomerCode.Name = "lblCustomerCode";
            this.lblCustomerCode.Size = new System.Drawing.Size(79, 13);
            this.lblCustomerCode.TabIndex = 0;
            this.lblCustomerCode.Text = "Customer Code";
            // 
            // pnlRC561
            // 
            this.pnlRC561.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlRC561.Controls.Add(this.groupBox1);
            this.pnlRC561.Controls.Add(this.btnRC56Cancel);
            this.pnlRC561.Controls.Add(this.btnRC56OK);
            this.pnlRC561.Controls.Add(this.pnlRC56);
            this.pnlRC561.Location = new System.Drawing.Point(3, 3);
            this.pnlRC561.Name = "pnlRC561";
            this.pnlRC561.Padding = new System.Windows.Forms.Padding(3);
            this.pnlRC561.Size = new System.Drawing.Size(283, 297);
            this.pnlRC561.TabIndex = 6;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rdbRC6A);
            this.groupBox1.Controls.Add(this.rdbRC5);
            this.groupBox1.Controls.Add(this.rdbRC5x);
            this.groupBox1.Controls.Add(this.rdbRC6);
            this.groupBox1.Location = new System.Drawing.Point(3, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(274, 78);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // rdbRC6A
            // 
            this.rdbRC6A.AutoSize = true;
            this.rdbRC6A.Location = new System.Drawing.Point(142, 51);
            this.rdbRC6A.Name = "rdbRC6A";
            this.rdbRC6A.Size = new System.Drawing.Size(91, 17);
            this.rdbRC6A.TabIndex = 3;
            this.rdbRC6A.TabStop = true;
            this.rdbRC6A.Text = "RC6 mode 6A";
            this.rdbRC6A.UseVisualStyleBackColor = true;
            this.rdbRC6A.CheckedChanged += new System.EventHandler(this.rdbRC56_CheckedChanged);
            // 
            // rdbRC5
            // 
            this.rdbRC5.AutoSize = true;
            this.rdbRC5.Location = new System.Drawing.Point(33, 19);
            this.rdbRC5.Name = "rdbRC5";
            this.rdbRC5.Size = new System.Drawing.Size(46, 17);
            this.rdbRC5.TabIndex = 0;
            this.rdbRC5.TabStop = true;
            this.rdbRC5.Text = "RC5";
            this.rdbRC5.UseVisualStyleBackColor = true;
            this.rdbRC5.CheckedChanged += new System.EventHandler(this.rdbRC56_CheckedChanged);
            // 
            // rdbRC5x
            // 
            this.rdbRC5x.AutoSize = true;
            this.rdbRC5x.Location = new System.Drawing.Point(33, 51);
            this.rdbRC5x.Name = "rdbRC5x";
            this.rdbRC5x.Size = new System.Drawing.Size(51, 17);
            this.rdbRC5x.TabIndex = 1;
            this.rdbRC5x.TabStop = true;
            this.rdbRC5x.Text = "RC5x";
            this.rdbRC5x.UseVisualStyleBackColor = true;
            this.rdbRC5x.CheckedChanged += new System.EventHandler(this.rdbRC56_CheckedChanged);
            // 
            // rdbRC6
            // 
            this.rdbRC6.AutoSize = true;
            this.rdbRC6.Location = new System.Drawing.Point(142, 19);
            this.rdbRC6.Name = "rdbRC6";
            this.rdbRC6.Size = new System.Drawing.Size(84, 17);
            this.rdbRC6.TabIndex = 2;
            this.rdbRC6.TabStop = true;
            this.rdbRC6.Text = "RC6 mode 0";
            this.rdbRC6.UseVisualStyleBackColor = true;
            this.rdbRC6.CheckedChanged += new System.EventHandler(this.rdbRC56_CheckedChanged);
            // 
            // btnRC56Cancel
            // 
            this.btnRC56Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnRC56Cancel.Location = new System.Drawing.Point(203, 268);
            this.btnRC56Cancel.Name = "btnRC56Cancel";
            this.btnRC56Cancel.Size = new System.Drawing.Size(75, 23);
            this.btnRC56Cancel.TabIndex = 3;
            this.btnRC56Cancel.Text = "Cancel";
            this.btnRC56Cancel.UseVisualStyleBackColor = true;
            this.btnRC56Cancel.Click += new System.EventHandler(this.Form_Close);
            // 
            // btnRC56OK
            // 
            this.btnRC56OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRC56OK.Location = new System.Drawing.Point(126, 268);
            this.btnRC56OK.Name = "btnRC56OK";
            this.btnRC56OK.Size = new System.Drawing.Size(75, 23);
            this.btnRC56OK.TabIndex = 2;
            this.btnRC56OK.Text = "OK";
            this.btnRC56OK.UseVisualStyleBackColor = true;
            this.btnRC56OK.Click += new System.EventHandler(this.btnRC56OK_Click);
            // 
            // RC56MMDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(291, 333);
            this.Controls.Add(this.pnlRC561);
            this.Controls.Add(this.pnlRCMM);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RC56MMDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Define RC Code";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RC56MMDialog_FormClosing);
            this.pnlRCMM.ResumeLayout(false);
            this.pnlRCMM.PerformLayout();
            this.pnlRC56.ResumeLayout(false);
            this.pnlRC56.PerformLayout();
            this.pnlRC561.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
