/*
 * Form1 lists the scripts attached to the host magnifier and lets the user attach, detach, enable,
 * disable, reorder, edit and configure them. m_scriptConfig holds ScriptData entries in load
 * order. UpdateScriptList rebuilds the list view from it in that same order, so a row's index
 * matches its entry's index, while handlers still find entries by name through GetItemIndex.
 * Attach, detach and reorder change m_scriptConfig only when the matching m_zxInterface call
 * returns true. m_bUpdatingView is raised around changes the code makes to the list and checkbox,
 * so their event handlers don't send those changes back to m_zxInterface.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace ScriptManager
{
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// ScriptData entries in load order, filled in place by LoadConfiguration; rows are rebuilt
		/// from it and entries are found by Name through GetItemIndex.
		/// </summary>
		private System.Collections.ArrayList m_scriptConfig;
		private ZoomTextInterface m_zxInterface;
		/// <summary>
		/// True while the code itself changes row checks, selection or the admin checkbox, so
		/// ItemChecked, ItemSelectionChanged and CheckedChanged ignore those changes.
		/// </summary>
		private bool m_bUpdatingView;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonAttach;
		private System.Windows.Forms.Button buttonDetach;
		private System.Windows.Forms.Label labelRightLB;
		private System.Windows.Forms.ListView listviewScripts;
		private System.Windows.Forms.Button buttonUP;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.RichTextBox rtextInfo;
		private System.Windows.Forms.Button buttonDisable;
		private System.Windows.Forms.Button buttonEnable;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxRequireAdmin;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.ColumnHeader columnHeaderScriptList;
		private System.Windows.Forms.Button buttonSettings;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

		public Form1()
		{
			try
			{
				this.m_zxInterface = new ZoomTextInterface();
				if( m_zxInterface.IsZoomTextAvailable() )
				{
					// The thread cultures are set before InitializeComponent so that its resource
					// manager picks the host's UI language for text and layout.
					string sUICulture = m_zxInterface.CurrentUICulture;
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(sUICulture);
					System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(sUICulture);
				}
				this.InitializeComponent();
			}
			catch
			{
				// Any exception while creating the interface or the controls shows the missing
				// component message and ends the process.
				MessageBox.Show(ScriptMan.Error_MissingComponent, ScriptMan.Info_MessageBoxTitle );
				Program.ExitApplication();
			}

		}

		/// <summary>
		/// Moves the Script Manager to the last position the user left it in when it was last closed.
		/// </summary>
		private void SetFormPosition()
		{
			// Both xPos and yPos must be present and parse as integers; otherwise the form keeps
			// its default position.
			CommandLineArguments oCommandLineArgs = new CommandLineArguments(Environment.GetCommandLineArgs());
			int X, Y;

			if (oCommandLineArgs["xPos"] != null && oCommandLineArgs["yPos"] != null &&
				int.TryParse(oCommandLineArgs["xPos"], out X) && int.TryParse(oCommandLineArgs["yPos"], out Y))
			{
				// If there is a previously saved location, move the Script Manager to it.
				Location = new Point(X, Y);

				// Make sure the Script Manager stays within the bounds of the monitor it's on.
				Rectangle workingArea = Screen.GetWorkingArea(Location);
				// Each edge is clamped into the working area of the screen holding the saved
				// point; with an area 1920 wide and a 400 pixel form at X 1800, Right is 2200, so
				// Left becomes 1520. Right and bottom are checked after left and top, so a form
				// larger than the area ends up aligned to the right and bottom edges.
				if (this.Left < workingArea.Left)
					this.Left = workingArea.Left;
				if (this.Right > workingArea.Right)
					this.Left = workingArea.Right - this.Width;
				if (this.Top < workingArea.Top)
					this.Top = workingArea.Top;
				if (this.Bottom > workingArea.Bottom)
					this.Top = workingArea.Bottom - this.Height;
			}
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			try
			{
				// The list and a new interface object are created on each load; LoadConfiguration
				// below fills m_scriptConfig in place.
				this.m_scriptConfig = new ArrayList();

				m_zxInterface = new ZoomTextInterface();

				if(this.m_zxInterface.IsZoomTextAvailable())
				{
					try
					{
						// A failure to load localized resources is ignored, and the form keeps the
						// text it already has.
						Program.LoadLocalizedResources(this, typeof(Form1), m_zxInterface.CurrentUICulture);
					}
					catch
					{
					}

					// The view is filled only when the configuration loads; otherwise the list
					// stays empty.
					if(m_zxInterface.LoadConfiguration(m_scriptConfig))
					{
						UpdateFormView();
					}
				}
				else
				{
					// Without the host available the dialog has nothing to manage, so the process
					// exits.
					System.Windows.Forms.MessageBox.Show(ScriptMan.Error_LaunchFromZoomText, ScriptMan.Info_MessageBoxTitle );
					Program.ExitApplication();
				}
				
				// Placement runs after localized resources are applied, because the clamping uses
				// the final Width and Height.
				SetFormPosition();

			}
			catch
			{
				MessageBox.Show(ScriptMan.Error_MissingComponent, ScriptMan.Info_MessageBoxTitle );
				Program.ExitApplication();
			}
		}

		/// <summary>
		/// Rebuilds the rows from m_scriptConfig in order: a row is checked when the host reports
		/// the script enabled, and drawn red when it reports it not initialized. The flag keeps
		/// ItemChecked and ItemSelectionChanged from acting on these changes, so callers must run
		/// SetButtons and UpdateScriptInfo themselves.
		/// </summary>
		void UpdateScriptList()
		{
            m_bUpdatingView = true;

            this.listviewScripts.Items.Clear();
			foreach(ScriptData item in this.m_scriptConfig)
			{
				ListViewItem listitem;
				listitem = this.listviewScripts.Items.Add(item.Name);
				if(this.m_zxInterface.ScriptEnabled(item))
					listitem.Checked = true;
				if (!this.m_zxInterface.ScriptInitialized(item))
					listitem.ForeColor = Color.Red;
			}
            // After a rebuild the first row is selected, unless the caller then moves the
            // selection with SetSelectedItem.
            if (this.listviewScripts.Items.Count > 0)
                this.listviewScripts.Items[0].Selected = true;

            m_bUpdatingView = false;
        }

		private void buttonAttach_Click(object sender, System.EventArgs e)
		{
			// The dialog fills newScriptItem; the entry is kept only if OK is pressed, its Name
			// isn't already listed and RegisterScript succeeds.
			ScriptData newScriptItem = new ScriptData();

			// Shows AttachScript dialog
			Form attachDialog = new AttachScript(newScriptItem, m_zxInterface.CurrentUICulture);
			using (Graphics graph = this.CreateGraphics())
			{
				// Scales the dialog from 96 DPI to the screen's DPI; at 144 DPI a 400 pixel width
				// becomes 600.
				attachDialog.Width = (int)(attachDialog.Width * graph.DpiX / 96);
				attachDialog.Height = (int)(attachDialog.Height * graph.DpiY / 96);
			}
			
			if(attachDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// A name already in the list is dropped without a message, so GetItemIndex, which
				// returns the first match, keeps finding one entry per attached name.
				if(GetItemIndex(newScriptItem.Name) == -1)
				{
					if(m_zxInterface.RegisterScript(newScriptItem))
					{
						m_scriptConfig.Add(newScriptItem);

						UpdateScriptList();
						SetSelectedItem(newScriptItem);
						SetButtons();
						UpdateScriptInfo();

					}
				}
			}
			attachDialog.Dispose();
		}

		void UpdateFormView()
		{
			UpdateScriptList();
			SetButtons();
			UpdateScriptInfo();
		}

        /// <summary>
        /// Sets every button from the number of selected rows, reading check state from the list
        /// and global status from m_zxInterface.
        /// </summary>
        void SetButtons()
        {
            // The flag stops checkBoxRequireAdmin_CheckedChanged from writing this displayed value
            // back to RequireAdmin.
            m_bUpdatingView = true;
            // Admin checkbox
            checkBoxRequireAdmin.Checked = RequireAdminAccess();
            m_bUpdatingView = false;

            // Disable up/down buttons; with one row selected they are enabled below when it can move that way.
            buttonDown.Enabled = false;
            buttonUP.Enabled = false;

            switch (listviewScripts.SelectedIndices.Count)
            {
                case 0:
                    {
                        this.buttonDown.Enabled = false;
                        this.buttonUP.Enabled = false;
                        this.buttonEnable.Enabled = false;
                        this.buttonDisable.Enabled = false;
                        this.buttonDetach.Enabled = false;
                        this.buttonEdit.Enabled = false;
                        this.buttonSettings.Enabled = this.ScriptHasUI();
                    }
                    break;

                case 1: // enable/disable the buttons based on whether the selected script is active.
                    {
                        // Set enable/disable buttons
                        bool bChk = this.listviewScripts.Items[this.listviewScripts.SelectedIndices[0]].Checked;
                        // Up is allowed except on the first row and Down except on the last; with
                        // 3 rows and row 2 selected, Up is on and Down off.
                        this.buttonUP.Enabled = this.listviewScripts.SelectedIndices[0] > 0;
                        this.buttonDown.Enabled = this.listviewScripts.SelectedIndices[0] < this.listviewScripts.Items.Count - 1;
                        this.buttonEnable.Enabled = !bChk;
                        this.buttonDisable.Enabled = bChk;

                        // Settings is offered only for a script that is enabled (checked).
                        this.buttonSettings.Enabled = bChk;

                        // Global scripts can't be removed or edited
                        if (this.ScriptIsGlobal())
                        {
                            this.buttonDetach.Enabled = false;
                            this.buttonEdit.Enabled = false;
                        }
                        else
                        {
                            this.buttonDetach.Enabled = true;
                            this.buttonEdit.Enabled = true;
                        }
                    }
                    break;

                default:
                    {
                        this.buttonDown.Enabled = false;
                        this.buttonUP.Enabled = false;
                        // With several rows selected, Enable, Disable and Detach act on each one.
                        // Edit needs a single script. Global scripts can't be removed, so Detach is
                        // offered only when none of the selected scripts is global.
                        this.buttonEnable.Enabled = true;
                        this.buttonDisable.Enabled = true;
                        this.buttonDetach.Enabled = true;
                        foreach (ListViewItem item in this.listviewScripts.SelectedItems)
                        {
                            // Rows are matched to entries by name, and a row with no matching
                            // entry doesn't block Detach.
                            int iIndex = GetItemIndex(item.Text);
                            if (iIndex >= 0 && m_zxInterface.ScriptIsGlobal(m_scriptConfig[iIndex] as ScriptData))
                                this.buttonDetach.Enabled = false;
                        }
                        this.buttonEdit.Enabled = false;
                        this.buttonSettings.Enabled = false;
                    }
                    break;
            }

            this.SetButtonsPerUserRights();
        }
        
        void SetButtonsPerUserRights()
        {
        }

		/// <summary>
		/// Acts only on a box ticked by the user: enables or disables the matching script through
		/// m_zxInterface and refreshes the buttons. A row whose name isn't found in m_scriptConfig
		/// is ignored.
		/// </summary>
		private void listviewScripts_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			if (this.m_bUpdatingView) return;

			int i = GetItemIndex(e.Item.Text);

			if( i >= 0 )
			{
				if (e.Item.Checked)
					m_zxInterface.EnableScript(m_scriptConfig[i] as ScriptData);
				else
					m_zxInterface.DisableScript(m_scriptConfig[i] as ScriptData);

				SetButtons();
			}
		}

		/// <summary>
		/// Returns the selected row's text only when exactly one row is selected, else null, which
		/// GetItemIndex turns into -1.
		/// </summary>
		private string GetActiveScriptName()
		{
			string sItemName = null;

			// Get selected ListView item name
			if( listviewScripts.SelectedIndices.Count == 1 )
				sItemName = listviewScripts.Items[this.listviewScripts.SelectedIndices[0]].Text;

			return sItemName;
		}

		/// <summary>
		/// Moves the single selected script one place earlier; ChangeLoadOrder gets 1 here and -1
		/// for Down. The list is rebuilt and the script reselected whether or not the host accepted
		/// the move.
		/// </summary>
		private void buttonUP_Click(object sender, System.EventArgs e)
		{

			if( listviewScripts.SelectedIndices.Count == 1 )
			{

				// Get selected ListView item name
				int iIndex = GetItemIndex(GetActiveScriptName());

				// The entry at index 0 can't move up.
				if( iIndex > 0 )
				{
					// The row index can index m_scriptConfig because UpdateScriptList builds rows
					// in m_scriptConfig order.
					ScriptData sd = (ScriptData)m_scriptConfig[listviewScripts.SelectedIndices[0]];
					// The list follows the magnifier's load order only once the move reached it.
					if (m_zxInterface.ChangeLoadOrder(sd, 1))
					{
						m_scriptConfig.RemoveAt(iIndex);
						// With iIndex 2, RemoveAt(2) then Insert(1, sd) swaps the script with the
						// entry that was at 1.
						m_scriptConfig.Insert(iIndex - 1, sd);
					}

					UpdateScriptList();

					SetSelectedItem(sd);

					SetButtons();

					UpdateScriptInfo();
				}
			}
		}

		private void buttonDown_Click(object sender, System.EventArgs e)
		{

			if( listviewScripts.SelectedIndices.Count == 1 )
			{

				// Get selected ListView item name
				int iIndex = GetItemIndex(GetActiveScriptName());

				// The last entry can't move down; with 3 entries and iIndex 1, RemoveAt(1) leaves
				// 2 and Insert(2) appends it at the end.
				if( iIndex >= 0 && iIndex < m_scriptConfig.Count-1 )
				{
					ScriptData sd = (ScriptData)m_scriptConfig[listviewScripts.SelectedIndices[0]];
					if (m_zxInterface.ChangeLoadOrder(sd, -1))
					{
						m_scriptConfig.RemoveAt(iIndex);
						m_scriptConfig.Insert(iIndex + 1, sd);
					}

					UpdateScriptList();

					SetSelectedItem(sd);

					SetButtons();

					UpdateScriptInfo();
				}
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // OK ends the whole process through Program.ExitApplication rather than just closing
            // the form.
            Program.ExitApplication();
		}

		private void buttonDetach_Click(object sender, System.EventArgs e)
		{
			this.m_bUpdatingView = true;

			// Loop through all ListView items to see what's
			// selected, as unregistering the scripts one by one
			// will cause the index of the script in question to change
			for (int i = 0; i < this.listviewScripts.Items.Count; i++)
			{
				if (this.listviewScripts.Items[i].Selected)
				{
					// Entries are found by name, so removing one from m_scriptConfig doesn't
					// disturb the lookup of the next; rows are rebuilt only after the loop.
					int iIndex = GetItemIndex(this.listviewScripts.Items[i].Text);
					// A script that could not be unregistered stays in the list.
					if (iIndex >= 0 && m_zxInterface.UnregisterScript(m_scriptConfig[iIndex] as ScriptData))
					{
						m_scriptConfig.RemoveAt(iIndex);
					}
				}
			}

			// The rebuilt list has its first row selected, and the buttons and info text follow
			// that row.
			UpdateFormView();

			this.m_bUpdatingView = false;
		}

		/// <summary>
		/// Selection changes made by the code under the flag are skipped; those callers refresh
		/// buttons and info themselves.
		/// </summary>
		private void listviewScripts_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{	
			if( !this.m_bUpdatingView )
			{
				SetButtons();

				UpdateScriptInfo();
			}
		}

		/// <summary>
		/// Linear search by Name; returns the first matching index, or -1 for a null name or no
		/// match. With names A, B, C, the name B gives 1.
		/// </summary>
		private int GetItemIndex(string strName)
		{
			int i;
			if( strName != null )
			{
				for( i=0; i < m_scriptConfig.Count; ++i )
				{
					ScriptData tempitem = m_scriptConfig[i] as ScriptData;
					if(tempitem.Name == strName)
						break;
				}
				if(i >= m_scriptConfig.Count)
					i = -1;
			}
			else
				i = -1;
			
			return i;
		}

		/// <summary>
		/// Selects only the rows whose text equals scriptItem.Name and clears the rest, under the
		/// flag, so no selection event refreshes the view part way through.
		/// </summary>
		private void SetSelectedItem(ScriptData scriptItem)
		{
			this.m_bUpdatingView = true;

			for(int i = 0; i < this.listviewScripts.Items.Count; ++i )
			{
				if(listviewScripts.Items[i].Text == scriptItem.Name)
					this.listviewScripts.Items[i].Selected = true;
				else
					this.listviewScripts.Items[i].Selected = false;
			}	
            this.m_bUpdatingView = false;
        }

		/// <summary>
		/// Shows the host's formatted text for one found script, or a message for several selected,
		/// for one whose name has no entry, or for none.
		/// </summary>
		private void UpdateScriptInfo()
		{
			int i;
			ScriptData scriptItem;

			if (this.listviewScripts.SelectedIndices.Count == 1 &&
				(i = GetItemIndex(GetActiveScriptName())) >= 0)
			{
				scriptItem = this.m_scriptConfig[i] as ScriptData;
				this.rtextInfo.Text = m_zxInterface.FormattedInformation(scriptItem);
			}
			else
			{
				if (this.listviewScripts.SelectedIndices.Count > 1)
					this.rtextInfo.Text = ScriptMan.Info_MultipleScripts;
				else
					if (this.listviewScripts.SelectedIndices.Count == 1)
						this.rtextInfo.Text = ScriptMan.Info_InfoNotFound;
					else
						this.rtextInfo.Text = ScriptMan.Info_NoScriptSelected;
			}
		}

		/// <summary>
		/// Checks each selected row under the flag, so ItemChecked stays quiet, and enables the
		/// script here directly.
		/// </summary>
		private void buttonEnable_Click(object sender, System.EventArgs e)
		{
			this.m_bUpdatingView = true;

			// Enable all of the items that are currently selected
			for (int i = 0; i < this.listviewScripts.Items.Count; i++)
			{
				if (this.listviewScripts.Items[i].Selected)
				{
					this.listviewScripts.Items[i].Checked = true;
					int iIndex = GetItemIndex(this.listviewScripts.Items[i].Text);
					if (iIndex >= 0)
						m_zxInterface.EnableScript(this.m_scriptConfig[iIndex] as ScriptData);
				}
			}

			SetButtons();
			// With one row selected Enable turns off once that script is enabled, so focus moves
			// to Disable.
			if( !this.buttonEnable.Enabled )
				this.buttonDisable.Focus();
			
			this.m_bUpdatingView = false;
		}

		/// <summary>
		/// Mirrors buttonEnable_Click: unchecks selected rows under the flag and disables each
		/// script directly.
		/// </summary>
		private void buttonDisable_Click(object sender, System.EventArgs e)
		{
			this.m_bUpdatingView = true;

			// Disable all of the items that are currently selected
			for (int i = 0; i < this.listviewScripts.Items.Count; i++)
			{
				if (this.listviewScripts.Items[i].Selected)
				{
					this.listviewScripts.Items[i].Checked = false;
					int iIndex = GetItemIndex(this.listviewScripts.Items[i].Text);
					if (iIndex >= 0)
						m_zxInterface.DisableScript(this.m_scriptConfig[iIndex] as ScriptData);
				}
			}

			SetButtons();
			if( !this.buttonDisable.Enabled )
				this.buttonEnable.Focus();

			this.m_bUpdatingView = false;
		}

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            this.m_bUpdatingView = true;

            for (int i = 0; i < listviewScripts.Items.Count; i++)
                this.listviewScripts.Items[i].Selected = true;

			this.SetButtons();

			this.m_bUpdatingView = false;
        }

		private void rtextInfo_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("IExplore.exe", e.LinkText);
		}

		/// <summary>
		/// A script with a Path is opened through the shell Edit verb. Otherwise its file is found
		/// in the registry: the ProgID gives the CLSID, whose ScriptletURL value gives the file
		/// that Notepad opens. Any exception is caught and ignored.
		/// </summary>
		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			try
			{
				ScriptData scriptItem = this.GetActiveItem();
				string txtHandler = "notepad.exe ";

				if (scriptItem.Path != null)
				{
					Process procNotepad = new Process();

					procNotepad.StartInfo.FileName = scriptItem.Path;
					procNotepad.StartInfo.Verb = "Edit";
					procNotepad.StartInfo.UseShellExecute = true;

					procNotepad.Start();
				}
				else
				{
					// Extract the CLSID from the ScriptLetURL
					String keyName = "HKEY_CLASSES_ROOT\\" + scriptItem.ProgID + "\\CLSID";

					String clsidInBraces = (string) (Microsoft.Win32.Registry.GetValue(keyName, "", ""));

					// Notepad will edit the original file
					keyName = "HKEY_CLASSES_ROOT\\CLSID\\" + clsidInBraces + "\\ScriptletURL";

					String sScriptletFile = (string)(Microsoft.Win32.Registry.GetValue(keyName, "", ""));
					sScriptletFile = sScriptletFile.Replace("file://", " ");		// @note: space is important!

					Microsoft.VisualBasic.Interaction.Shell(txtHandler + "\"" + sScriptletFile.Trim() + "\"", Microsoft.VisualBasic.AppWinStyle.NormalFocus, false, 100);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Entry for the single selected row, or null when no row or several rows are selected, or
		/// no entry matches.
		/// </summary>
		private ScriptData GetActiveItem()
		{
			ScriptData scriptItem = null;

			if( listviewScripts.SelectedIndices.Count == 1 )
			{
				int iIndex = GetItemIndex(GetActiveScriptName());
				if( iIndex >= 0 )
					scriptItem = this.m_scriptConfig[iIndex] as ScriptData;
			}

			return scriptItem;
		}

		private bool RequireAdminAccess()
		{
			// The box shows unchecked on any OS whose major version is 6, whatever RequireAdmin
			// holds; elsewhere it reflects RequireAdmin.
			return Environment.OSVersion.Version.Major != 6 && this.m_zxInterface.RequireAdmin;
		}

		private void checkBoxRequireAdmin_CheckedChanged(object sender, System.EventArgs e)
		{
			// If admin check succeeds, grant requested access
			if( !this.m_bUpdatingView && AdminActive() )
			{
				m_zxInterface.RequireAdmin = checkBoxRequireAdmin.Checked;
			}
		}

		private bool AdminActive()
		{
            return true;
        }

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Display help topic
			HelpMe hm = new HelpMe();
			// HelpMe forwards this topic number to the host's main window.
			hm.DisplayHelpTopic(1549);
		}

		/// <summary>
		/// Asks the host to show its settings UI for each selected script; SetButtons enables this
		/// button only when exactly one enabled script is selected.
		/// </summary>
		private void buttonSettings_Click(object sender, EventArgs e)
		{
			this.m_bUpdatingView = true;

			for (int i = 0; i < this.listviewScripts.Items.Count; i++)
			{
				if (this.listviewScripts.Items[i].Selected)
				{
					int iIndex = this.GetItemIndex(this.listviewScripts.Items[i].Text);
					if (iIndex >= 0)
						this.m_zxInterface.ScriptDisplayUI(this.m_scriptConfig[iIndex] as ScriptData);
				}
			}

			this.m_bUpdatingView = false;
		}

		/// <summary>
		/// True only when exactly one row is selected and the host reports that its script has a
		/// UI.
		/// </summary>
		private bool ScriptHasUI()
		{
            ScriptData scriptItem;
            int iIndex;
            bool hasUI = false;

            if (this.listviewScripts.SelectedIndices.Count == 1 &&
                (iIndex = GetItemIndex(GetActiveScriptName())) >= 0)
            {
                scriptItem = this.m_scriptConfig[iIndex] as ScriptData;
                hasUI = m_zxInterface.ScriptHasUI(scriptItem);
            }

            return hasUI;
        }

		/// <summary>
		/// True only when exactly one row is selected and the host marks that script global;
		/// SetButtons then blocks Detach and Edit.
		/// </summary>
		private bool ScriptIsGlobal()
		{
            ScriptData scriptItem;
            int iIndex;
			bool isGlobal = false;

			if (this.listviewScripts.SelectedIndices.Count == 1 &&
                (iIndex = GetItemIndex(GetActiveScriptName())) >= 0)
			{
                scriptItem = this.m_scriptConfig[iIndex] as ScriptData;
                isGlobal = m_zxInterface.ScriptIsGlobal(scriptItem);
			}

			return isGlobal;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires every event handler; text, sizes and positions come from
		/// the form's resources for the current UI culture.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.buttonAttach = new System.Windows.Forms.Button();
			this.buttonDetach = new System.Windows.Forms.Button();
			this.labelRightLB = new System.Windows.Forms.Label();
			this.listviewScripts = new System.Windows.Forms.ListView();
			this.columnHeaderScriptList = new System.Windows.Forms.ColumnHeader();
			this.buttonUP = new System.Windows.Forms.Button();
			this.buttonDown = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.buttonOK = new System.Windows.Forms.Button();
			this.rtextInfo = new System.Windows.Forms.RichTextBox();
			this.buttonDisable = new System.Windows.Forms.Button();
			this.buttonEnable = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.checkBoxRequireAdmin = new System.Windows.Forms.CheckBox();
			this.buttonSettings = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonAttach
			// 
			resources.ApplyResources(this.buttonAttach, "buttonAttach");
			this.buttonAttach.Name = "buttonAttach";
			this.toolTip1.SetToolTip(this.buttonAttach, resources.GetString("buttonAttach.ToolTip"));
			this.buttonAttach.UseVisualStyleBackColor = true;
			this.buttonAttach.Click += new System.EventHandler(this.buttonAttach_Click);
			// 
			// buttonDetach
			// 
			resources.ApplyResources(this.buttonDetach, "buttonDetach");
			this.buttonDetach.Name = "buttonDetach";
			this.toolTip1.SetToolTip(this.buttonDetach, resources.GetString("buttonDetach.ToolTip"));
			this.buttonDetach.UseVisualStyleBackColor = true;
			this.buttonDetach.Click += new System.EventHandler(this.buttonDetach_Click);
			// 
			// labelRightLB
			// 
			resources.ApplyResources(this.labelRightLB, "labelRightLB");
			this.labelRightLB.Name = "labelRightLB";
			// 
			// listviewScripts
			// 
			this.listviewScripts.CheckBoxes = true;
			this.listviewScripts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderScriptList});
			resources.ApplyResources(this.listviewScripts, "listviewScripts");
			this.listviewScripts.FullRowSelect = true;
			this.listviewScripts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listviewScripts.HideSelection = false;
			this.listviewScripts.Name = "listviewScripts";
			this.tableLayoutPanel1.SetRowSpan(this.listviewScripts, 4);
			this.toolTip1.SetToolTip(this.listviewScripts, resources.GetString("listviewScripts.ToolTip"));
			this.listviewScripts.UseCompatibleStateImageBehavior = false;
			this.listviewScripts.View = System.Windows.Forms.View.Details;
			this.listviewScripts.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listviewScripts_ItemChecked);
			this.listviewScripts.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listviewScripts_ItemSelectionChanged);
			// 
			// columnHeaderScriptList
			// 
			resources.ApplyResources(this.columnHeaderScriptList, "columnHeaderScriptList");
			// 
			// buttonUP
			// 
			resources.ApplyResources(this.buttonUP, "buttonUP");
			this.buttonUP.Name = "buttonUP";
			this.toolTip1.SetToolTip(this.buttonUP, resources.GetString("buttonUP.ToolTip"));
			this.buttonUP.UseVisualStyleBackColor = true;
			this.buttonUP.Click += new System.EventHandler(this.buttonUP_Click);
			// 
			// buttonDown
			// 
			resources.ApplyResources(this.buttonDown, "buttonDown");
			this.buttonDown.Name = "buttonDown";
			this.toolTip1.SetToolTip(this.buttonDown, resources.GetString("buttonDown.ToolTip"));
			this.buttonDown.UseVisualStyleBackColor = true;
			this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.toolTip1.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// rtextInfo
			// 
			resources.ApplyResources(this.rtextInfo, "rtextInfo");
			this.rtextInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tableLayoutPanel1.SetColumnSpan(this.rtextInfo, 4);
			this.rtextInfo.Name = "rtextInfo";
			this.rtextInfo.ReadOnly = true;
			this.rtextInfo.TabStop = false;
			this.toolTip1.SetToolTip(this.rtextInfo, resources.GetString("rtextInfo.ToolTip"));
			this.rtextInfo.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtextInfo_LinkClicked);
			// 
			// buttonDisable
			// 
			resources.ApplyResources(this.buttonDisable, "buttonDisable");
			this.buttonDisable.Name = "buttonDisable";
			this.toolTip1.SetToolTip(this.buttonDisable, resources.GetString("buttonDisable.ToolTip"));
			this.buttonDisable.UseVisualStyleBackColor = true;
			this.buttonDisable.Click += new System.EventHandler(this.buttonDisable_Click);
			// 
			// buttonEnable
			// 
			resources.ApplyResources(this.buttonEnable, "buttonEnable");
			this.buttonEnable.Name = "buttonEnable";
			this.toolTip1.SetToolTip(this.buttonEnable, resources.GetString("buttonEnable.ToolTip"));
			this.buttonEnable.UseVisualStyleBackColor = true;
			this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.toolTip1.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip1.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// checkBoxRequireAdmin
			// 
			resources.ApplyResources(this.checkBoxRequireAdmin, "checkBoxRequireAdmin");
			this.tableLayoutPanel1.SetColumnSpan(this.checkBoxRequireAdmin, 4);
			this.checkBoxRequireAdmin.Name = "checkBoxRequireAdmin";
			this.toolTip1.SetToolTip(this.checkBoxRequireAdmin, resources.GetString("checkBoxRequireAdmin.ToolTip"));
			this.checkBoxRequireAdmin.UseVisualStyleBackColor = true;
			this.checkBoxRequireAdmin.CheckedChanged += new System.EventHandler(this.checkBoxRequireAdmin_CheckedChanged);
			// 
			// buttonSettings
			// 
			resources.ApplyResources(this.buttonSettings, "buttonSettings");
			this.buttonSettings.Name = "buttonSettings";
			this.toolTip1.SetToolTip(this.buttonSettings, resources.GetString("buttonSettings.ToolTip"));
			this.buttonSettings.UseVisualStyleBackColor = true;
			this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.tableLayoutPanel1.SetColumnSpan(this.label2, 4);
			this.label2.Name = "label2";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.labelRightLB, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.buttonHelp, 4, 10);
			this.tableLayoutPanel1.Controls.Add(this.buttonSettings, 3, 4);
			this.tableLayoutPanel1.Controls.Add(this.buttonOK, 3, 10);
			this.tableLayoutPanel1.Controls.Add(this.checkBoxRequireAdmin, 1, 9);
			this.tableLayoutPanel1.Controls.Add(this.rtextInfo, 1, 8);
			this.tableLayoutPanel1.Controls.Add(this.label2, 1, 7);
			this.tableLayoutPanel1.Controls.Add(this.buttonEnable, 3, 2);
			this.tableLayoutPanel1.Controls.Add(this.buttonDisable, 4, 2);
			this.tableLayoutPanel1.Controls.Add(this.buttonAttach, 1, 6);
			this.tableLayoutPanel1.Controls.Add(this.listviewScripts, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.buttonDown, 4, 5);
			this.tableLayoutPanel1.Controls.Add(this.buttonEdit, 3, 3);
			this.tableLayoutPanel1.Controls.Add(this.buttonUP, 3, 5);
			this.tableLayoutPanel1.Controls.Add(this.buttonDetach, 4, 3);
			this.tableLayoutPanel1.Controls.Add(this.label1, 3, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// Form1
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Load += new System.EventHandler(this.Form1_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
