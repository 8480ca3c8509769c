/*
 * Shows a sound action as an action-list row and edits it in place. Editing uses a drop-down of
 * .WAV files from the configured sounds folder, plus play and stop buttons for previewing. The
 * list shows file names without extension, while pathcollection holds the matching full paths at
 * the same indices. If the chosen name differs from the action's file name, ignoring case, Save
 * stops playback. It then submits a SoundActionCommand or sets the name directly, and stores the
 * chosen full path in the application configuration. Key presses on the three controls are raised
 * again as this item's KeyDown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.ObjectModel;
using System.IO;
using System.Media;
using Zentevik.Pronto.Common;
using static Zentevik.Pronto.Controls.MultiImageListView;

namespace Zentevik.Pronto.Editor
{
	/// <summary>
	/// Summary description for SoundItem.
	/// </summary>
	internal class SoundItem : Zentevik.Pronto.Editor.ActionListControl.ActionListItem
	{
		/// <summary>
		/// Backing event for the overridden KeyDown; the list and both buttons raise it with this
		/// item as sender.
		/// </summary>
		private event EventHandler<KeyEventArgs>	KeyDownInternal;
		public override event EventHandler<KeyEventArgs> KeyDown
		{
			add 
			{ 
				KeyDownInternal += value; 
			} 
			remove 
			{ 
				KeyDownInternal -= value; 
			}
		}

		/// <summary>
		/// Items are file names without folder or extension, index-aligned with pathcollection.
		/// </summary>
		public ComboBox				soundCombo			= new ComboBox();
		public Button				soundPlayButton		= new Button();
		public Button				soundStopButton		= new Button();

		/// <summary>
		/// Full paths of the listed files; PopulateControls clears and refills it together with
		/// soundCombo.
		/// </summary>
		private Collection<string>	pathcollection		= new Collection<string>();

		private SoundAction			action;
		private CommandManager		commandManager;
		/// <summary>
		/// One player shared by the preview buttons; a selection change, Save and Cancel all stop
		/// it.
		/// </summary>
		private SoundPlayer			player;

		/// <summary>
		/// The controls and the player are created even when action is null; only the text, icon
		/// and subscriptions need an action.
		/// </summary>
		public SoundItem(SoundAction action, MultiImageListViewItem owner, bool inEditMode) : base(owner)
		{
			this.action				= action;
			this.owner.Tag			= action;

			this.commandManager		= SolutionManager.Instance.ActiveProject.CommandManager;

			soundCombo.Size			= new System.Drawing.Size(100, 15);
			soundCombo.KeyDown		+= new KeyEventHandler(this.soundCombo_KeyDown);
			soundCombo.SelectedIndexChanged	+= new EventHandler(this.soundCombo_SelectedIndexChanged);

			soundPlayButton.Size	= new System.Drawing.Size(60, 21);
			soundPlayButton.Click	+= new EventHandler(this.soundPlayButton_Click);
			soundPlayButton.KeyDown	+= new KeyEventHandler(this.soundPlayButton_KeyDown);
			// Return is made an input key on both buttons so it reaches their KeyDown handlers and
			// is forwarded.
			soundPlayButton.PreviewKeyDown += new PreviewKeyDownEventHandler(this.soundPlayButton_PreviewKeyDown);

			soundStopButton.Size	= new System.Drawing.Size(60, 21);
			soundStopButton.Click	+= new EventHandler(this.soundStopButton_Click);
			soundStopButton.KeyDown += new KeyEventHandler(this.soundStopButton_KeyDown);
			soundStopButton.PreviewKeyDown += new PreviewKeyDownEventHandler(this.soundStopButton_PreviewKeyDown);

			soundCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			// Starting width; PopulateControls replaces it with the measured width of the longest
			// name when any file is listed.
			soundCombo.DropDownWidth = 120;

			soundPlayButton.Text	= Program.RM.GetString("SoundPlayButtonText");
			soundStopButton.Text	= Program.RM.GetString("SoundStopButtonText");

			player					= new SoundPlayer();

			if (action == null)
			{
				return;
			}

			this.editingmode = inEditMode;
			this.InitializeDisplayString();
			this.ImageIndex = 1;

			action.ElementStateChanged   += new EventHandler<ElementEventArgs>(this.action_ElementStateChanged);
			action.SoundActionChanged    += new EventHandler<SoundActionAttributeChangeEventArgs>(this.action_SoundActionChanged);
		}

		public override Zentevik.Pronto.Editor.Action Action
		{
			get
			{
				return action;
			}
		}

		/// <summary>
		/// Places the list and the two buttons at fixed x positions on the owner row, fills the
		/// list, and shows the SoundEditingFormat text.
		/// </summary>
		public override Control[] Edit()
		{
			this.soundCombo.Location	= new System.Drawing.Point(80, this.owner.Position.Y - 1);
			this.soundPlayButton.Location	= new System.Drawing.Point(182, this.owner.Position.Y - 1);
			this.soundStopButton.Location	= new System.Drawing.Point(244, this.owner.Position.Y - 1);

			this.editingmode = true;

			this.PopulateControls();

			this.Text = Program.RM.GetString("SoundEditingFormat");

			return new Control[] { soundCombo, soundPlayButton, soundStopButton };
		}

		public override void Save(bool issueCommand)
		{
			// Cleared first, so edit mode is off on every exit path.
			this.editingmode = false;

			if (action == null)
			{
				return;
			}

			if (soundCombo.SelectedIndex < 0)
			{
				Cancel();
				return;
			}

			// The selected index maps to its full path through pathcollection; nothing is saved
			// unless that path exists on disk.
			string	filename = this.pathcollection[soundCombo.SelectedIndex];
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}

			if (!File.Exists(filename))
			{
				return;
			}

			player.Stop();

			// The action stores the name shown in the list, without folder or extension. The
			// comparison ignores case, so "Beep" against a stored "beep" counts as unchanged and
			// cancels.
			string	selectedFile = this.soundCombo.Text;
			if (String.Compare(action.FileName, selectedFile, true) == 0)
			{
				Cancel();
				return;
			}

			if (issueCommand)
			{
				SoundActionCommand sac = new SoundActionCommand(action, selectedFile);

				if (!commandManager.SubmitCommand(this, sac))
				{
					InitializeDisplayString();
				}
			}
			else
			{
				action.FileName		= selectedFile;
				InitializeDisplayString();
			}

			// Remembers the full path of the saved file under LastSelectedFileName-SoundAction;
			// only reached when the name changed.
			if (!String.IsNullOrEmpty(filename) && File.Exists(filename))
			{
				AppConfiguration.SetValue("LastSelectedFileName-SoundAction", filename);
			}
		}

		public override void Cancel()
		{
			this.editingmode = false;
			this.player.Stop();

			InitializeDisplayString();
		}

		/// <summary>
		/// Empties the path list and drops the action; afterwards InitializeDisplayString and Save
		/// return early.
		/// </summary>
		public override void Clear()
		{
			this.pathcollection.Clear();
			// An item built with a null action has no handlers to remove.
			if (this.action != null)
			{
				this.action.ElementStateChanged		-= new EventHandler<ElementEventArgs>(action_ElementStateChanged);
				this.action.SoundActionChanged		-= new EventHandler<SoundActionAttributeChangeEventArgs>(action_SoundActionChanged);
			}
			action					= null;
			image					= null;
			editingmode				= false;
		}


		/// <summary>
		/// Formats SoundFormat with the file name, or with the NoneSelected string when the name is
		/// empty. The marker and tooltip are handled as in the other action rows.
		/// </summary>
		private void InitializeDisplayString()
		{
			if (action == null)
			{
				return;
			}

			string	filename	= Program.RM.GetString("NoneSelected");

			if (action.FileName != string.Empty)
			{
				filename = action.FileName;
			}

			this.Text	=  String.Format(Program.RM.GetString("SoundFormat"), filename);

			if (action.Valid || this.editingmode)
			{
				this.owner.ImageIndex	= -1;
			}
			else
			{
				this.owner.ImageIndex	= 10;
			}
			owner.ListView.Invalidate(owner.Bounds);
			owner.ToolTipText		= action.ValidityReason;
		}

		/// <summary>
		/// With no configured folder, or a folder that does not exist, the list stays empty and
		/// Save then cancels on the missing selection.
		/// </summary>
		private void PopulateControls()
		{
			this.soundCombo.Items.Clear();
			this.pathcollection.Clear();

			string	wavePath;
			AppConfiguration.GetValue("SoundsFolder Path", out wavePath);
			if (string.IsNullOrEmpty(wavePath))
			{
				return;
			}

			if (!Directory.Exists(wavePath))
			{
				return;
			}

			string[] files = Directory.GetFiles(wavePath, "*.WAV");

			// Defaults to the first file when no file matches the action's name.
			int	selectedIndex = 0;
			string	lastFilename = "";
			if (!string.IsNullOrEmpty(action.FileName))
			{
				lastFilename = action.FileName.ToLower();
			}

			// Tracks the longest name by character count to size the drop-down; on ties the
			// earlier file is kept.
			string max = null;
			for (int i = 0; i < files.Length; i++)
			{
				string	file = Path.GetFileNameWithoutExtension(files[i]); // get a file only without extension wav
				soundCombo.Items.Add(file);

				if (max == null)
				{
					max = file;
				}
				else
				{
					if (max.Length < file.Length)
					{
						max = file;
					}
				}

				pathcollection.Add(files[i]); // full path

				// Case-insensitive match against the action's name, e.g. an action named "Beep"
				// selects the file BEEP.WAV listed as "BEEP".
				if (string.Compare(lastFilename, file, true) == 0)
				{
					selectedIndex = i;
				}
			}

			if (max != null)
			{
				// Drop-down width is the measured text width, truncated, plus the scroll bar
				// width; e.g. 150.6 px of text with a 17 px bar gives 167.
				Graphics g = soundCombo.CreateGraphics();
				SizeF diemsions				= g.MeasureString(max, soundCombo.Font);
				soundCombo.DropDownWidth	= (int)diemsions.Width + SystemInformation.VerticalScrollBarWidth;
				g.Dispose();
			}

			if (soundCombo.Items.Count > 0)
			{
				this.soundCombo.SelectedIndex = selectedIndex;
			}
		}

		/// <summary>
		/// Any selection change stops a preview that is still playing.
		/// </summary>
		private void soundCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			player.Stop();
		}

		/// <summary>
		/// Plays the selected file from its full path without waiting for it to finish; a missing
		/// selection or file does nothing, and the caught exceptions are ignored.
		/// </summary>
		private void soundPlayButton_Click(object sender, EventArgs e)
		{
			if (this.soundCombo.SelectedIndex < 0)
			{
				return;
			}

			string	filename = this.pathcollection[soundCombo.SelectedIndex];
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}
			if (!File.Exists(filename))
			{
				return;
			}

			player.SoundLocation	= filename;
			try
			{
				player.Play();
			}
			catch (TimeoutException)
			{
				// Seems the SoundPlayer does not detect network wave files
				// and throws a timeout exception.
				// This can safely be ignored, the file is played
			}
			catch (FileNotFoundException)
			{
				// this should be ignored
			}
			catch (InvalidOperationException)
			{
				// this should be ignored
			}
		}

		/// <summary>
		/// Stops the preview; Cancel and Save also stop it.
		/// </summary>
		private void soundStopButton_Click(object sender, EventArgs e)
		{
			player.Stop();
		}

		/// <summary>
		/// Forwards the key to this item's KeyDown subscribers, with the item as sender.
		/// </summary>
		private void soundCombo_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.KeyDownInternal != null)
			{
				this.KeyDownInternal(this, e);
			}
		}

		private void soundStopButton_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.KeyDownInternal != null)
			{
				this.KeyDownInternal(this, e);
			}
		}


		/// <summary>
		/// Marks Return as an input key so the button gets a KeyDown for it, which is then
		/// forwarded.
		/// </summary>
		private void soundStopButton_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			Keys	key	= e.KeyData;
			if (key != Keys.Return)
			{
				return;
			}

			e.IsInputKey = true;
		}

		private void soundPlayButton_KeyDown(object sender, KeyEventArgs e)
		{
			if (this.KeyDownInternal != null)
			{
				this.KeyDownInternal(this, e);
			}
		}

		private void soundPlayButton_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			Keys	key	= e.KeyData;
			if (key != Keys.Return)
			{
				return;
			}

			e.IsInputKey = true;
		}

		/// <summary>
		/// Only a file name change rebuilds the text.
		/// </summary>
		private void action_SoundActionChanged(object sender, SoundActionAttributeChangeEventArgs e)
		{
			if (e.FileNameChanged)
			{
				this.InitializeDisplayString();
			}
		}

		/// <summary>
		/// Rebuilds only when the event flags a parent, parent-state or validity change.
		/// </summary>
		private void action_ElementStateChanged(object sender, ElementEventArgs e)
		{
			if (e.Parent || e.ParentState || e.Valid)
			{
				this.InitializeDisplayString();
			}
		}
	}
}
