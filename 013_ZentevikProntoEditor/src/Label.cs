/*
 * Holds the caption of an item: either text or a single symbol character, with its alignment, font
 * name, style, size and colour. Setting FontName checks whether the font family can be created and
 * keeps two validity flags. SetState and ResetState change those flags and call the parent Item's
 * OnLabelStateChanges only when the value really changes; Valid and ValidityReason then read them.
 * The FontStyle setter checks the style against the current font, so the font must be set before
 * its style, as the constructors and Copy do. FontFileName and FontFilePath find the font's file
 * through the application configuration and the Windows registry.
 */
using System;
using System.Drawing;
using Zentevik.Pronto.Editor.CFInterfaces;
using Zentevik.Pronto.Common;
namespace Zentevik.Pronto.Editor
{
	public sealed class Label : ICfLabel 
	{
		#region constructors
		
		/// <summary>
		/// Starts as empty text in the default font. Setting FontName here clears FontNotSet and
		/// sets or clears FontNotAvailable, depending on whether that family can be created. The
		/// parent is still null at that point, so nothing is notified.
		/// </summary>
		public Label() 
		{
			this.Text = "";
			this.Symbol = ' ';
			this.UseText = true;
			this.TextAlignment = TextAlignment.MiddleCenter;
			this.FontName = Label.DefaultFont;
			this.FontStyle = FontStyle.Regular;
			// A size of 0 stands for "not chosen"; PointSize and PointSizeOf turn it into 8.
			this.FontSize = 0; 
			this.TextColor = Color.Black;
            this.Parent = null;
		}
		
		/// <summary>
		/// Copies every visible setting but leaves Parent null, so this label's state changes reach
		/// no item until a parent is assigned. The validity flags are not copied; the FontName
		/// setter recomputes them. FontName is set before FontStyle, so the copied style is kept
		/// only if the copied font supports it; otherwise the style stays at its default, Regular.
		/// </summary>
		public Label(Label other)
		{
			this.Text = other.Text;
			this.Symbol = other.Symbol;
			this.UseText = other.UseText;
			this.TextAlignment = other.TextAlignment;
			this.FontName = other.FontName;
			this.FontStyle = other.FontStyle;
			this.FontSize = other.FontSize; 
			this.TextColor = other.TextColor;
            this.Parent = null;
		}
        #endregion

        #region instance fields
        private string text;
        private char symbol;
        private TextAlignment alignment;
        private FontStyle style;
        private string font;
        private uint fontSize;
        private Color color;
        /// <summary>
        /// Backs both UseText, which returns its inverse, and UsesSymbol, so those two properties
        /// always return opposite values.
        /// </summary>
        private bool usesymbol;

        #endregion

        #region accessors
        public bool UseText
		{
			get { return !(this.usesymbol); }
			set { this.usesymbol = !value; }
		}

		/// <summary>
		/// Maps the column of the 3x3 alignment to System.Drawing's Near, Center or Far. For
		/// example, BottomRight gives Far here and Far in VerticalAlignment. A value outside the
		/// nine listed cases falls back to Near.
		/// </summary>
		public StringAlignment HorizontalAlignment
		{
			get 
			{
				switch (this.alignment)
				{
					case TextAlignment.TopLeft:
					case TextAlignment.MiddleLeft:
					case TextAlignment.BottomLeft:
						return StringAlignment.Near;

					case TextAlignment.TopCenter:
					case TextAlignment.MiddleCenter:
					case TextAlignment.BottomCenter:
						return StringAlignment.Center;

					case TextAlignment.TopRight:
					case TextAlignment.MiddleRight:
					case TextAlignment.BottomRight:
						return StringAlignment.Far;

					default:
						return StringAlignment.Near;
				}
			}
		}
		/// <summary>
		/// Same mapping by row: top gives Near, middle gives Center and bottom gives Far.
		/// </summary>
		public StringAlignment VerticalAlignment
		{
			get 
			{
				switch (this.alignment)
				{
					case TextAlignment.TopLeft:
					case TextAlignment.TopCenter:
					case TextAlignment.TopRight:
						return StringAlignment.Near;

					case TextAlignment.MiddleLeft:
					case TextAlignment.MiddleCenter:
					case TextAlignment.MiddleRight:
						return StringAlignment.Center;

					case TextAlignment.BottomLeft:
					case TextAlignment.BottomCenter:
					case TextAlignment.BottomRight:
						return StringAlignment.Far;

					default:
						return StringAlignment.Near;
				}
			}
		}

		/// <summary>
		/// Rebuilds a style from the Bold and Italic bits alone, so any other bits held in
		/// FontStyle, such as underline, are left out.
		/// </summary>
		public FontStyle SystemFontStyle
		{
			get
			{
				FontStyle fontStyle = FontStyle.Regular;
				if (this.Bold) fontStyle |= FontStyle.Bold;
				if (this.Italic) fontStyle |= FontStyle.Italic;
				return fontStyle;
			}
		}

		public float PointSize
		{
			get 
			{ 
				// 0 means no size was chosen, and 8 points is used instead, matching PointSizeOf.
				if (this.fontSize ==0)
					return 8; 
				
				return (float)this.FontSize;
			}
		}

		public FontStyle FontStyle
		{
			get
			{
                return this.style; 
			}
			// A new style is stored only if it differs from the current one and the current font
			// has every bold or italic variant it asks for. Otherwise the old style stays, with no
			// error raised.
			set
			{
                // Set the saved value on the appropriate container 
                if (this.style != value && this.IsStyleSupported(value))
                {
                    this.style = value;
                }
            }
		}
		
		private Item parent;
		/// <summary>
		/// The item that is told about validity changes; while it is null, state changes are still
		/// recorded but reported to no one.
		/// </summary>
		public Item Parent
		{
			set { this.parent = value; }
			get { return this.parent; }
		}
		
		/// <summary>
		/// Returns true when a FontFamily can be built from FontName. Building one throws for a
		/// family that is not installed; that exception is caught here and turned into false.
		/// </summary>
		public bool IsFontSupported
		{
			get
			{
				try
				{
					new System.Drawing.FontFamily(this.FontName);
					return true;
				}
				catch (Exception ex)
				{
					ex.ToString();
				}
				return false;
			}
		}

		#endregion
	 	
		#region ICfLabel implementation
		
		public string Text
		{
			get { return this.text; 	}
			// A null value is ignored, so the previous text is kept.
			set { if (value != null) this.text = value;	}
		}

		public char Symbol
		{
			get { return this.symbol; 	}
			set { this.symbol = value;	}
		}
		
		public TextAlignment TextAlignment
		{
			get { return this.alignment; }
			set { this.alignment = value; }
		}

		/// <summary>
		/// Bold and Italic flip their own bit in the style directly, without the IsStyleSupported
		/// check that the FontStyle setter makes. For example, with the style Italic, setting Bold
		/// to true gives Bold | Italic.
		/// </summary>
		public bool Bold
		{
			get { return (this.style & FontStyle.Bold) == FontStyle.Bold; }
			set 
			{ 
				if (value != this.Bold) 
				{
					if (value == true) { this.style |= FontStyle.Bold; }
					else { this.style &= ~FontStyle.Bold; }
				}
			}
		}

		public bool Italic
		{
            get { return (style & FontStyle.Italic) == FontStyle.Italic; }
			set
			{ 
				if (value != this.Italic) 
				{
					if (value == true) { this.style |= FontStyle.Italic; }
					else { this.style &= ~FontStyle.Italic; }
				}
			}
		}

        public string FontName
		{
			get { return this.font;	}
			set 
			{
                // A null or empty name is ignored, and so is an unchanged name, so the font check
                // below runs only on a real change. Any accepted name clears FontNotSet.
                if (string.IsNullOrEmpty(value) == true)
                    return;

                if (this.font == value)
                    return;

                this.font = value;
                this.ResetState(LabelStateFlags.FontNotSet);

                // If the FontFamily constructor throws, as it does for a family that is not
                // installed, FontNotAvailable is set. If it succeeds, the family is disposed and
                // the flag is cleared.
                try
                {
                    FontFamily strFamily = new FontFamily(value);
                    if (strFamily == null)
                    {
                        this.SetState(LabelStateFlags.FontNotAvailable);
                    }
                    else
                    {
                        strFamily.Dispose();
                        strFamily = null;
                        this.ResetState(LabelStateFlags.FontNotAvailable);
                    }
                }
                catch
                {
                    this.SetState(LabelStateFlags.FontNotAvailable);
                }
            }

        }

        /// <summary>
        /// When the family can be built, the file name comes from GetFontFileNameFromRegistry. Any
        /// exception on that path, such as a family that is not installed, falls back to looking up
        /// FontName in the application configuration. Both paths give "" when nothing is found.
        /// </summary>
        public string FontFileName
		{
			get 
			{
				string fontFile = "";
				try
				{
					FontFamily fontFamily = new FontFamily(this.FontName);
					fontFile = GetFontFileNameFromRegistry(fontFamily);
					return fontFile;
						
				}
				catch
				{
					// Cant find the font family, try resolving the file name from the configuration
					AppConfiguration.GetValue (this.FontName, out fontFile);

					if (string.IsNullOrEmpty(fontFile))
					{									
						// Return failure
						return "";
					}
					else
					{
						// Return the successfully resolved filename
						return fontFile;
					}
				}
			}
		}

        /// <summary>
        /// Returns "" when no file name is known. Otherwise it drops the last folder of the system
        /// directory to reach its parent and joins Fonts and the file name under it; for a system
        /// directory ending in System32, this gives the Fonts folder next to System32. Path.Combine
        /// returns the file name unchanged when it is already a rooted path.
        /// </summary>
        public string FontFilePath
		{
			get 
			{
				string fontPath = "";
				
				// Get the font file name
				string fontFileName = this.FontFileName;
				
				if (string.IsNullOrEmpty(fontFileName))
				{
					// This font does not exist on my machine.
					return "";
				}

				// Get the actual fonts directory
				string windowsDir = System.Environment.SystemDirectory;
				windowsDir = windowsDir.Substring(0, windowsDir.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
				
				fontPath = System.IO.Path.Combine(windowsDir, "Fonts", fontFileName);
                return fontPath;
			}
		}

        /// <summary>
        /// Values above 255 are clamped, so 300 is stored as 255; 0 is kept and means the default
        /// size.
        /// </summary>
        public uint FontSize
		{
			get 
            {
                return this.fontSize; 
            }
			set 
			{ 
				// Update the new font size
				if ( value > 255 )
				{
					this.fontSize = 255;
				}
				else
				{
					this.fontSize = value;
				}
			}
		}
		
		/// <summary>
		/// FontNotSet and FontNotAvailable each test a single bit of labelstate.
		/// </summary>
		private bool FontNotSet
		{ get { return ( (this.labelstate & LabelStateFlags.FontNotSet) == LabelStateFlags.FontNotSet); } }
		
		private bool FontNotAvailable
		{ get { return ( (this.labelstate & LabelStateFlags.FontNotAvailable) == LabelStateFlags.FontNotAvailable); } }
		
		public Color TextColor
		{
			get { return this.color; }
			set { this.color = value; }
		}
		public bool UsesSymbol
		{
			get { return this.usesymbol; }
			set { this.usesymbol = value; }
		}
        #endregion

        #region Utilities
        /// <summary>
        /// These are bit flags, so both problems can be recorded at once (value 3); Valid is the
        /// empty set.
        /// </summary>
        [FlagsAttribute]
        public enum LabelStateFlags : short
        {
            Valid = 0x0000,
            FontNotSet = 0x0001,
            FontNotAvailable = 0x0002,
        }

        // Element Validity Implementation
        private LabelStateFlags labelstate;

        static public string DefaultFont
        {
            get
            {
                return "ProntoMaestro";   
            }
        }

        /// <summary>
        /// A file name configured in the application settings for the family name takes priority
        /// over the registry. Otherwise the machine's Fonts key is opened read-only, trying the
        /// Windows NT location first and the Windows location second; if neither exists, the result
        /// is "".
        /// </summary>
        private string GetFontFileNameFromRegistry(FontFamily fontFamily)
        {
            string fontFileName = "";

            if (fontFamily == null)
                return fontFileName;


            AppConfiguration.GetValue(fontFamily.Name, out fontFileName);
            if (string.IsNullOrEmpty(fontFileName))
            {
                Microsoft.Win32.RegistryKey fontsKey;
                // Look into the registry for the filename
                fontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                            "Software\\Microsoft\\Windows NT\\CurrentVersion\\Fonts", false);

                if (fontsKey == null)
                {
                    fontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                                "Software\\Microsoft\\Windows\\CurrentVersion\\Fonts", false);
                    if (fontsKey == null)
                        return "";
                }


                // Extract all keys from the registry and order it
                string[] keyNames = fontsKey.GetValueNames();
                // The value names are sorted, so the first name in sorted order that starts with
                // the family name is picked, whatever the registry order. Its data, the file name,
                // is returned; no match gives "".
                System.Array.Sort(keyNames);
                foreach (string keyName in keyNames)
                {
                    if (keyName.StartsWith(fontFamily.Name))
                    {
                        return fontsKey.GetValue(keyName).ToString();
                    }
                }
                return "";
            }
            return fontFileName;
        }

        /// <summary>
        /// Returns false when no font is set or when building the family throws. The bold and
        /// italic bits are each checked with IsStyleAvailable; any other bits, and Regular on its
        /// own, pass without a check.
        /// </summary>
        public bool IsStyleSupported(FontStyle style)
        {
            if (this.font == null)
                return false;

            try
            {
                FontFamily fontFamily = new FontFamily(this.font);
                if (fontFamily == null)
                    return false;

                // Check for bold
                if ((style & FontStyle.Bold) == FontStyle.Bold)
                {
                    // Doesnt support bold?
                    if (fontFamily.IsStyleAvailable(FontStyle.Bold) == false) 
                        return false;
                }
                
                // Check for italic
                if ((style & FontStyle.Italic) == FontStyle.Italic)
                {
                    // Doesnt support italic?
                    if (fontFamily.IsStyleAvailable(FontStyle.Italic) == false) 
                        return false;
                }
                fontFamily.Dispose();
                fontFamily = null;
                // Else all the above worked so the supplied style seems to work
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the text, or the symbol as a one-character string when the label uses a symbol.
        /// </summary>
        public override string ToString()
        {
            if (!this.UsesSymbol)
                return this.Text;

            return new string(this.symbol, 1);
        }
        #endregion


        #region Cloning Label

        /// <summary>
        /// Copies all primitive properties from the given instance
        /// </summary>
        /// <param name="other">the label to copy</param>
        public void Copy(Label other)
        {
            // Unlike the copy constructor, this keeps the current Parent and validity flags. The
            // FontName setter still updates the flags and may notify the current parent.
            Text = other.Text;
            Symbol = other.Symbol;
            UseText = other.UseText;
            this.TextAlignment = other.TextAlignment;
            // FontName is copied before FontStyle, so the style is checked against the new font.
            this.FontName = other.FontName;
            this.FontStyle = other.FontStyle;
            this.FontSize = other.FontSize;
            this.TextColor = other.TextColor;
        }

        /// <summary>
        /// Checks to see if the other instance is primitively equal to this one, 
        /// that is the two become indistinguishable after serialization.
        /// 
        /// Overrides default object comparison which returns true for the same 
        /// instance only.
        /// </summary>
        public bool IsSameAs(Label other)
        {
            // Compares the same settings that Copy transfers. Parent and the validity flags are
            // left out, so labels on different items can still match.
            if (object.ReferenceEquals(this, other))
                return true;

            if (other == null)
                return false;

            if (Text.CompareTo(other.Text) != 0)
                return false;

            if (Symbol != other.Symbol)
                return false;

            if (this.TextAlignment != other.TextAlignment)
                return false;

            if (this.FontStyle != other.FontStyle)
                return false;

            if (FontName.CompareTo(other.FontName) != 0)
                return false;

            if (this.FontSize != other.FontSize)
                return false;

            if (this.TextColor != other.TextColor)
                return false;

            if (this.UseText != other.UseText)
                return false;
            
            return true;
        }
        #endregion

        #region additional codes because of owner has been depreceated 
        /// <summary>
        /// Used to convert Symbol Size from a point size to a pixel size!!!!
        /// </summary>
        public static float PointSizeOf(FontSize fontsize)
        {
            // Casts the FontSize enum to its number and passes it to the uint overload.
            return PointSizeOf((uint)fontsize);
        }
        /// <summary>
        /// Used to convert Symbol Size from a point size to a pixel size!!!!
        /// </summary>
        public static float PointSizeOf(uint fontsize)
        {
            // 0 maps to 8; any other size is returned as the same number.
            if (fontsize == 0)
            {
                return 8;
            }
            return (float)fontsize;
        }
        #endregion

        #region Extenal Code

        #region ValidityChange

        /// <summary>
        /// Reports only one reason: FontNotSet takes precedence when both flags are set, and "" is
        /// returned when neither is set.
        /// </summary>
        public string ValidityReason
        {
            get
            {
                if (this.FontNotSet)
                    return GetValidityReason(LabelStateFlags.FontNotSet);
                else if (this.FontNotAvailable)
                    return GetValidityReason(LabelStateFlags.FontNotAvailable);

                return "";
            }
        }

        private string GetValidityReason(LabelStateFlags state)
        {
            LabelStateFlags tempVariable = state;
            switch (tempVariable)
            {
                case LabelStateFlags.FontNotSet: return "The font is not set for this item, Please set a valid font for this item.";
                case LabelStateFlags.FontNotAvailable: return "The selected font name does not exist in the installed system fonts, Please install the selected font in the System's Font Folder";
                default: return "";
            }
        }

        /// <summary>
        /// False when either font flag is set.
        /// </summary>
        public bool Valid
        {
            get
            {
                if (this.FontNotSet || this.FontNotAvailable)
                    return false;
                return true;
            }
        }
        #endregion

        #region Parent Handling

        /// <summary>
        /// sets the state flags and if the flags dont match the previous flags
        /// a state change occured , call propagate state
        /// </summary>
        private void SetState (LabelStateFlags more)
		{
            LabelStateFlags tempLabelState = this.labelstate;
            unchecked
            {
                tempLabelState = (LabelStateFlags)((short)tempLabelState | (short)more);

            }
            // Comparing before storing means that setting a flag that is already on sends nothing.
            // For example, state 2 (FontNotAvailable) OR 2 stays 2, so the parent is not called.
            if (this.labelstate != tempLabelState)
            {
                this.labelstate = tempLabelState;

			    // Propagate to the parent item
			    if (this.parent != null)
				   this.parent.OnLabelStateChanges(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChange));
            }
		}
		
        /// <summary>
        /// resets the state flags and if the old flags and new flags dont match the 
        /// call propagate state eventually states spread to the parent
        /// </summary>
		private void ResetState (LabelStateFlags less)
		{
            LabelStateFlags tempLabelState = this.labelstate;
            unchecked
            {
                tempLabelState = (LabelStateFlags)((short)tempLabelState & ~(short)less);

            }
            // For example, state 3 with FontNotSet cleared becomes 3 & ~1 = 2, which differs, so
            // the parent is told. Clearing a bit that is already off leaves the state unchanged
            // and sends nothing.
            if (this.labelstate != tempLabelState)
            {
                this.labelstate = tempLabelState;

			    // Propagate to the parent item
			    if (this.parent != null)
				   this.parent.OnLabelStateChanges(new ElementEventArgs(ElementEventArgs.ChangeFlags.ValidityChange));
            }
		}
		#endregion
        #endregion
	}
}
