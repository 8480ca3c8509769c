using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zentevik.Pronto.Editor.Framework
{
  /// <summary>
  /// IrCodeTextBox
  /// </summary>
  public class IrCodeTextBox : TextBox
  {
    /// <summary>
    /// basicIrCode
    /// </summary>
    BasicIrCode basicIrCode = null;
    IrFormat etIrFormat = IrFormat.Unknown;
    private bool formattingText = false;
  
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Constructor: IrCodeTextBox 
    /// </summary>
    public IrCodeTextBox()
    {
      InitializeComponent();
    }

    public IrFormat IrFormat
    {
      get
      {
        return etIrFormat;
      }
    }   

    /// <summary>
    /// The format is set before Text so that the TextChanged raised by the assignment sees
    /// Protected and leaves the placeholder text unformatted.
    /// </summary>
    public void SetToProtectedCode()
    {
      etIrFormat = IrFormat.Protected;
      this.ForeColor = Color.Black;
      this.Text = Program.RM.GetString("Database_DefaultProtectedCode");
    }

    /// <summary>
    /// Recolours the text by how the code parses: red when invalid, blue for Ecf and black for
    /// other valid codes. It then groups the digits in fours, for example "0000006D0022" becomes
    /// "0000 006D 0022".
    /// </summary>
    public void FormatBasedOnValidity()
    {
      int length = 0;
      int count  = 0;

      int curSelectionStart = 0;

      string curString = null;

      if( basicIrCode == null)
        basicIrCode = new BasicIrCode();

      curString = this.Text.Replace(" ", "");
      curSelectionStart = this.SelectionStart;

      // The format is reset before parsing, so text that does not parse reports Unknown.
      etIrFormat = IrFormat.Unknown;
      bool isValid = false;
      if( basicIrCode.FromString(curString) == true)
      {
        etIrFormat = basicIrCode.GetIrCodeType();
        isValid =  basicIrCode.IsValidIr();
      }

      if( isValid == false)
        this.ForeColor = Color.Red;
      else
      {

        if( etIrFormat == IrFormat.Ecf)
          this.ForeColor = Color.Blue;
        else
          this.ForeColor = Color.Black;
      }

      length = curString.Length;

      for(count = 0; count < (length-1)/4; count++)
      {
        curString = curString.Insert((count+1)*4+count, " ");
      }

      this.Text = curString;

      // A caret at a multiple of 5, including 0, is moved forward by one.
      if( curSelectionStart%5 == 0 )
        curSelectionStart++;

      this.SelectionStart = curSelectionStart;
      this.ScrollToCaret();
    }

    int WM_PASTE = 770;
    ///<summary>
    /// WndProc
    /// Over ride WndProc method to trap windows clipboard message.
    /// It is decided not to support cut operation in the ir code box,
    /// as it will be more complex to cut the entire tab and make a new tab
    /// by itself on pasting it on such a box.
    ///</summary>
    protected override void WndProc(ref Message m)
    {
      //We need to trap the Windows paste message
      //This recieves pasted text from the clipboard

      if (m.Msg == WM_PASTE)
      {
        IDataObject iData = System.Windows.Forms.Clipboard.GetDataObject();
        if (iData == null)
        {
          base.WndProc(ref m);
          return;
        }

        String copiedText = (String)iData.GetData(DataFormats.StringFormat,true);
        if (copiedText != null)
        {
          String OnlyHex = copiedText.Replace(" ", "");
          if (this.CheckForValidatity(OnlyHex))
          {
            base.WndProc(ref m);
            return;
          }
        }
      }
      else
        base.WndProc(ref m);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged (e);
    }

    /// <summary>
    /// ProcessCmdKey
    /// </summary>
    /// <remarks>Rejects all keys other than special keys, like BackSpace, Delete, tab , Ctrl+v (paste) etc and key from 0-9, A-F,a-f</remarks>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Unlike the hex box, Ctrl+X is not in this list, so cutting is blocked here.
      if(keyData >= Keys.D0 && keyData <= Keys.D9 ||
        keyData >=Keys.A && keyData<=Keys.F ||
        keyData>=Keys.NumPad0 && keyData<=Keys.NumPad9
        ||keyData == Keys.Delete || keyData == Keys.Back ||  keyData == (Keys.V|Keys.Control)||  keyData == (Keys.C|Keys.Control)||
        keyData == (Keys.Z|Keys.Control)||keyData == Keys.Home||keyData == Keys.End||keyData == Keys.Up|| keyData == Keys.Down   
        ||keyData == Keys.Left|| keyData == Keys.Right|| keyData == Keys.Tab|| keyData == (Keys.A|Keys.Shift)|| keyData == (Keys.B|Keys.Shift) || keyData == (Keys.C|Keys.Shift) || 
        keyData == (Keys.D|Keys.Shift)|| keyData == (Keys.E |Keys.Shift)||keyData == (Keys.F|Keys.Shift)||keyData == (Keys.LButton |Keys.Back|Keys.Shift)  )
      
        return base.ProcessCmdKey(ref msg ,keyData);

      //Ctrl+A is also allowed that implies select all will work.
      if (keyData == ( Keys.A | Keys.Control ) )
      {
        this.SelectionStart = 0;
        this.SelectionLength = this.TextLength;
        return base.ProcessCmdKey(ref msg ,keyData); 
      }

      return true;
    }

    protected override void OnTextChanged(System.EventArgs e)
    {
      if(formattingText == true)
        return;

      formattingText = true;
      // A protected code stays unformatted while its text still equals the placeholder, compared
      // case-insensitively. Any edit turns it back into an ordinary code and reformats it.
      if( etIrFormat == IrFormat.Protected)
      {
        if( String.Compare( this.Text, Program.RM.GetString("Database_DefaultProtectedCode"), true) != 0)
        {
          etIrFormat = IrFormat.Unknown;
          this.FormatBasedOnValidity();
        }
      }
      else
        this.FormatBasedOnValidity();

      formattingText = false;
      base.OnTextChanged(e);
    }

    ///<summary>
    /// ChecForValidaity.
    /// This method will accept only hexadecimal format data
    ///</summary>
    private bool CheckForValidatity(String copiedText)
    {
      int count;
      for(count = 0; count < copiedText.Length; count++)
      {
        if( (copiedText[count] >= 'A' && copiedText[count] <= 'F') ||
          (copiedText[count] >= 'a' && copiedText[count] <= 'f') ||
          (copiedText[count] >= '0' && copiedText[count] <= '9')) 
        {}
        else
          return false;
      }
      return true;
    }

    protected override void Dispose(bool disposing)
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
        if (basicIrCode != null)
        {
          basicIrCode.Dispose();
          basicIrCode = null;
        }
      }
      base.Dispose( disposing );
    }

    ///<summary>
    /// InitializeComponent.
    ///</summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
  }
}
