/*
 * A modal dialog whose state lives in m_strScript. The constructor sets the thread's UI culture
 * before InitializeComponent, so that ApplyResources uses that culture. SetScript(null) then
 * starts the dialog with OK disabled. Browse fills m_strScript through SetScript. OK copies the
 * path into the caller's ScriptData and closes with DialogResult.OK.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ScriptManager
{
	/// <summary>
	/// Lets the user pick a script file to attach. On OK the ScriptData passed in gets the chosen
	/// path; on Cancel it stays empty.
	/// </summary>
	public class AttachScript : System.Windows.Forms.Form
	{
		private ScriptData m_scriptItem;
		private ZoomTextInterface m_zxInterface = new ZoomTextInterface();
		private string m_strScript; // Null until a script is chosen.
		private System.Windows.Forms.Label labelScript;
		private System.Windows.Forms.TextBox textScript;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public AttachScript( ScriptData scriptItem, string strCulture )
		{
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo( strCulture );
			this.InitializeComponent();
			m_scriptItem = scriptItem;
			SetScript( null );
		}

		/// <summary>
		/// Shows the chosen script, or the "not specified" text, and allows OK once one is chosen.
		/// </summary>
		private void SetScript( string strScript )
		{
			m_strScript = strScript;
			this.textScript.Text = strScript ?? ScriptMan.AttachScript_NotSpecified;
			this.buttonOK.Enabled = strScript != null;
		}

		private void buttonBrowse_Click( object sender, System.EventArgs e )
		{
			using ( OpenFileDialog dlg = new OpenFileDialog() )
			{
				dlg.Title = ScriptMan.AttachScript_FileOpenTitle;
				dlg.Filter = ScriptMan.AttachScript_FileFilter;
				dlg.InitialDirectory = m_zxInterface.GetLastScriptsFolder();
				if ( dlg.ShowDialog( this ) == DialogResult.OK )
				{
					// The chosen file's folder is stored so that the next Browse opens there.
					m_zxInterface.SetLastScriptsFolder( Path.GetDirectoryName( dlg.FileName ) );
					SetScript( dlg.FileName );
				}
			}
		}

		private void buttonOK_Click( object sender, System.EventArgs e )
		{
			// OK is enabled only after SetScript got a path. Setting DialogResult closes the modal
			// form.
			m_scriptItem.Path = m_strScript;
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( AttachScript ) );
			this.labelScript = new System.Windows.Forms.Label();
			this.textScript = new System.Windows.Forms.TextBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.labelScript.AutoSize = true;
			this.labelScript.Location = new System.Drawing.Point( 12, 12 );
			this.labelScript.Name = "labelScript";
			resources.ApplyResources( this.labelScript, "labelScript" );
			this.textScript.Location = new System.Drawing.Point( 12, 32 );
			this.textScript.Name = "textScript";
			this.textScript.ReadOnly = true;
			this.textScript.Size = new System.Drawing.Size( 290, 20 );
			this.buttonBrowse.Location = new System.Drawing.Point( 310, 30 );
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size( 80, 23 );
			resources.ApplyResources( this.buttonBrowse, "buttonBrowse" );
			this.buttonBrowse.Click += new System.EventHandler( this.buttonBrowse_Click );
			this.buttonOK.Location = new System.Drawing.Point( 224, 72 );
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size( 80, 23 );
			resources.ApplyResources( this.buttonOK, "buttonOK" );
			this.buttonOK.Click += new System.EventHandler( this.buttonOK_Click );
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point( 310, 72 );
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size( 80, 23 );
			resources.ApplyResources( this.buttonCancel, "buttonCancel" );
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size( 402, 107 );
			this.Controls.AddRange( new Control[] { this.labelScript, this.textScript, this.buttonBrowse, this.buttonOK, this.buttonCancel } );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AttachScript";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			resources.ApplyResources( this, "$this" );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}
}
