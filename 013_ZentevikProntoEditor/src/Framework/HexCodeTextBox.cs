/*
 * Text box for hexadecimal entry that keeps its text grouped as two-character pairs separated by
 * single spaces. ProcessCmdKey filters keystrokes, WndProc drops pastes whose clipboard text is
 * not hex once spaces are removed, and OnTextChanged regroups the text through FormatHexCode after
 * each change. The formattingText flag keeps that regrouping from re-entering itself when it
 * assigns Text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zentevik.Pronto.Editor.Framework
{
  public class HexCodeTextBox : TextBox
  {
    /// <summary>
    /// True only while OnTextChanged is regrouping the text.
    /// </summary>
    private bool formattingText = false;
    private System.ComponentModel.IContainer components = null;
  
    public HexCodeTextBox()
    {
      InitializeComponent();
    }

    public void FormatHexCode()
    {
      int length = 0;
      int count  = 0;
      int curSelectionStart = 0;

      string curString = this.Text.Replace(" ", "");

      // Read before Text is reassigned, because the assignment moves the caret; positions that are
      // multiples of three, such as 3 or 6, are then moved one place right.
      curSelectionStart = this.SelectionStart;
      
      length = curString.Length;

      // Each inserted space shifts later characters, hence the +count term; for "ABCDEF" the loop
      // runs (6-1)/2 = 2 times, inserting at index 2 and then 5 to give "AB CD EF".
      for(count = 0; count < (length-1)/2; count++)
      {
        curString = curString.Insert((count+1)*2+count, " ");
      }
      this.Text = curString;

      if( curSelectionStart%3 == 0 )
        curSelectionStart++;

      this.SelectionStart = curSelectionStart;
      this.ScrollToCaret();
    }
    /// <summary>
    /// 770 is the Win32 WM_PASTE message.
    /// </summary>
    int WM_PASTE = 770;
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
        // The paste reaches the base control only when this text is hex after removing spaces;
        // non-hex text, or a clipboard with no string data, drops the paste.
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

 

    /// <summary>
    /// ProcessCmdKey
    /// </summary>
    /// <remarks>Rejects all keys other than special keys, like BackSpace, Delete, tab , Ctrl+v (paste) etc and key from 0-9, A-F,a-f</remarks>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Listed keys pass to the base class; Shift+A to Shift+F type upper-case digits. Any other
      // key reaches return true, which marks it handled so it never reaches the box.
      if(keyData >= Keys.D0 && keyData <= Keys.D9 ||
        keyData >=Keys.A && keyData<=Keys.F ||
        keyData >=Keys.NumPad0 && keyData<=Keys.NumPad9 ||
        keyData == Keys.Delete || keyData == Keys.Back ||  keyData == (Keys.V|Keys.Control)||  keyData == (Keys.C|Keys.Control)||
         keyData == (Keys.Z|Keys.Control)||keyData == (Keys.X|Keys.Control)||keyData == Keys.Home||keyData == Keys.End||keyData == Keys.Up|| keyData == Keys.Down   
        ||keyData == Keys.Left|| keyData == Keys.Right|| keyData == Keys.Tab|| keyData == (Keys.A|Keys.Shift)|| keyData == (Keys.B|Keys.Shift) || keyData == (Keys.C|Keys.Shift) || 
         keyData == (Keys.D|Keys.Shift)|| keyData == (Keys.E |Keys.Shift)||keyData == (Keys.F|Keys.Shift)||keyData == (Keys.LButton |Keys.Back|Keys.Shift)  )
      
        return base.ProcessCmdKey (ref msg ,keyData);

      //Ctrl+A is also allowed that implies select all will work.
      if (keyData == ( Keys.A | Keys.Control ) )
      {
        this.SelectionStart = 0;
        this.SelectionLength = this.TextLength;
        return base.ProcessCmdKey (ref msg ,keyData); 
      }

      return true;
    }

    protected override void OnTextChanged(System.EventArgs e)
    {
      // The nested TextChanged raised by FormatHexCode returns here, so base.OnTextChanged runs
      // once per edit, after the regrouping.
      if(formattingText == true)
        return;
      formattingText = true;
      this.FormatHexCode();
      formattingText = false;
      base.OnTextChanged(e);
    }

    ///<summary>
    /// CheckForValidatity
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
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
  }
}
