using System;
using System.Windows.Forms;
using System.Threading;

namespace ScriptManager
{
	// This class will act as an intermediary between the App and ZoomText.
	// It wraps all the ZoomText interface functions so that nothing ZoomText
	// specific lies outside this module.  This way, if something ever
	// changes, you just modify this class, and it will apply to the entire app.

	class ZoomTextInterface
	{
		// This will load the list of all scripts from the ScriptConfiguration
		// object into the scriptItem array.  It will return true for success,
		// and false for failure.
		public bool LoadConfiguration( System.Collections.ArrayList arScripts )
		{	
			// Success is reported even when some scripts were skipped: only a failure to reach the
			// configuration or walk the list makes this false.
			bool bOK = true;
			ScriptData scriptItem; // Holds a single script item.
			try
			{

				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Get the first script.
				string strCurrentScript = sc.GetFirstScript();

				// If there are scripts configured, put them in the list.
				while ( strCurrentScript != null )
				{
					// One bad script is dropped silently so the remaining scripts still load.
					try
					{
						// Create the script data item, and add it to the list; GetScriptData gives
						// null for a script it can't read, which is left out.
						scriptItem = GetScriptData( strCurrentScript );
						if ( scriptItem != null ) arScripts.Add( scriptItem );
					}
					catch
					{
						// If we can't add it to the lsat.  Don't worry about
						// it, we'll just not put it in.
					}

					// Get the next script.
					strCurrentScript = sc.GetNextScript( strCurrentScript );
				}
			}
			catch
			{
				bOK = false;
			}

			// Return the status of the load.
			return bOK;
		}

		// Return the scrip data for the given script.
		public ScriptData GetScriptData( string strScript )
		{
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration(); 

				// Create the scriptdata object.
				// Special case - if the ScriptType is 1 (COM execute)
				// then this is a progID or registered wsf file.
				if ( sc.GetScriptType( strScript ) == 1 )
				{
					return new ScriptData( strScript, "" );
				}
				else
				{
					return new ScriptData( strScript );
				}
			}
			catch
			{
				// Callers get null here, and LoadConfiguration leaves that script out of the list.
				return null;
			}
		}

		// Return the script information for the given script.
		public evlatra.IScriptInformation GetScriptComponentInformation( string strComponent )
		{
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Create the scriptdata object.
				return sc.GetScriptComponentInformation( strComponent );
			}
			catch
			{
				return null;
			}
		}

		// Return the script information for the given script.
		public evlatra.IScriptInformation GetScriptFileInformation( string strFile )
		{
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Create the scriptdata object.
				return sc.GetScriptFileInformation( strFile );
			}
			catch
			{
				return null;
			}
		}

		// Return the information for the given script data object.
		public evlatra.IScriptInformation GetScriptInformation( ScriptData scriptItem )
		{
			try
			{
				// A component is checked first by ProgID; everything else is treated as a file
				// path.
				if ( scriptItem.ProgID != null )
				{
					return GetScriptComponentInformation( scriptItem.ProgID );
				}
				else
				{
					return GetScriptFileInformation( scriptItem.Path );
				}
			}
			catch
			{
				return null;
			}
		}

		// Register the given script item in the ZoomText configuration.
		public bool RegisterScript( ScriptData scriptItem )
		{
			// Any failure from the COM call, including a null configuration from
			// GetScriptConfiguration, lands in the catch and returns false.
			bool bOK;
			try
			{
				bOK = true;

				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Register the script.
				if ( scriptItem.ProgID != null )
				{
					sc.RegisterScriptComponent( scriptItem.ProgID );
				}
				else
				{
					sc.RegisterScriptFile( scriptItem.Path );
				}

			}
			catch
			{
				bOK = false;
			}

			return bOK;
		}

		// Unregister the given script item in the ZoomText configuration.
		public bool UnregisterScript( ScriptData scriptItem )
		{
			bool bOK = true;
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Unregister the script.
				if ( scriptItem.ProgID != null )
				{
					sc.UnregisterScript( scriptItem.ProgID );
				}
				else
				{
					sc.UnregisterScript( scriptItem.Path );
				}

			}
			catch
			{
				// The script stays registered, and the caller keeps it in the list.
				bOK = false;
			}

			return bOK;
		}

		// Enable the given script item in the ZoomText configuration.
		public bool EnableScript( ScriptData scriptItem )
		{
			bool bOK;
			try
			{
				bOK = true;

				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Enable/disable the triggers.
				evlatra.IScriptManager sm = GetScriptManager();

				// Enable the triggers and the script.
				if ( scriptItem.Path == null )
				{
					sm.EnableTriggersForScript( scriptItem.ProgID );
					sc.EnableScript( scriptItem.ProgID );
				}
				else
				{
					sm.EnableTriggersForScript( scriptItem.Path );
					sc.EnableScript( scriptItem.Path );
				}

			}
			catch
			{
				bOK = false;
			}

			return bOK;
		}

		// Disable the given script item in the ZoomText configuration.
		public bool DisableScript( ScriptData scriptItem )
		{
			bool bOK;
			try
			{
				bOK = true;

				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Enable/disable the triggers.
				evlatra.IScriptManager sm = GetScriptManager();

				// Disable the triggers and the script.
				if ( scriptItem.Path == null )
				{
					sm.DisableTriggersForScript( scriptItem.ProgID );
					sc.DisableScript( scriptItem.ProgID );
				}
				else
				{
					sm.DisableTriggersForScript( scriptItem.Path );
					sc.DisableScript( scriptItem.Path );
				}

			}
			catch
			{
				// Don't do anything.  It's okay if this fails.
				bOK = false;
			}

			return bOK;
		}

		// Check if the given script is enabled.
		public bool ScriptEnabled( ScriptData scriptItem )
		{
			bool bEnabled;
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Check if the script is enabled.
				if ( scriptItem.Path != null )
				{
					bEnabled = sc.ScriptEnabled( scriptItem.Path );
				}
				else
				{
					bEnabled = sc.ScriptEnabled( scriptItem.ProgID );
				}
			}
			catch
			{
				// A script whose state cannot be read is shown as disabled.
				bEnabled = false;
			}

			return bEnabled;
		}

		// Check if the given script has settings.
		public bool ScriptHasUI( ScriptData scriptItem )
		{
			bool bOK;
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Check if the script has a settings dialog.
				if ( scriptItem.Path != null )
				{
					bOK = sc.ScriptHasUI( scriptItem.Path );
				}
				else
				{
					bOK = sc.ScriptHasUI( scriptItem.ProgID );
				}
			}
			catch
			{
				bOK = false;
			}

			return bOK;
		}

		// Check if the given script has been initialized.
		public bool ScriptInitialized( ScriptData scriptItem )
		{
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Check if the script is initialized.
				if ( scriptItem.Path != null )
				{
					return sc.ScriptInitialized( scriptItem.Path );
				}
				else
				{
					return sc.ScriptInitialized( scriptItem.ProgID );
				}
			}
			catch
			{
				// An unreadable state counts as not initialized, so FormattedInformation then
				// prefixes the init error line.
				return false;
			}
		}

		// Display the given script's settings.
		public void ScriptDisplayUI( ScriptData scriptItem )
		{
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Bring up the script UI settings dialog.
				if ( scriptItem.Path != null )
				{
					sc.ScriptDisplayUI( scriptItem.Path );
				}
				else
				{
					sc.ScriptDisplayUI( scriptItem.ProgID );
				}
			}
			catch
			{
				// Don't do anything.
			}
		}

		// Check if the given script is a global script.
		public bool ScriptIsGlobal( ScriptData scriptItem )
		{
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Check if the script is global.
				if ( scriptItem.Path != null )
				{
					return sc.ScriptIsGlobal( scriptItem.Path );
				}
				else
				{
					return sc.ScriptIsGlobal( scriptItem.ProgID );
				}
			}
			catch
			{
				return false;
			}
		}

		// Return the admin requirement state.
		public bool RequireAdmin
		{
			get
			{
				try
				{
					// Create and load the ScriptConfiguration2 object.
					evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

					return sc.RequireAdmin;
				}
				catch
				{
					// When the setting cannot be read, admin is assumed to be required, the more
					// restrictive answer.
					return true;
				}
			}
			set
			{
				try
				{
					// Create and load the ScriptConfiguration2 object.
					evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

					sc.RequireAdmin = value;
				}
				catch
				{
					// Don't do anything.
				}
			}
		}

		// Return the current UI culture
		public string CurrentUICulture
		{
			get
			{
				string strCU;

				try
				{
					evlatra.ZoomText objZT = new evlatra.ZoomText();

					strCU = objZT.Settings.UiCulture;
				}
				catch
				{
					// Falls back to the thread's UI culture when ZoomText cannot be created.
					strCU = Thread.CurrentThread.CurrentUICulture.Name;
				}
				return strCU;
			}
		}

		// Change the lad order of the script..
		public bool ChangeLoadOrder( 
			ScriptData item,	// The script in question.
			int iPosDelta		// + to move up and - to move down.
		)
		{		
			// The delta is passed through unchecked; moving past either end is left to
			// ChangeScriptLoadOrder.
			bool bOK = true;
			try
			{
				// Create and load the ScriptConfiguration2 object.
				evlatra.IScriptConfiguration2 sc = GetScriptConfiguration();

				// Move the script.
				if ( item.Path != null )
				{
					sc.ChangeScriptLoadOrder( item.Path, iPosDelta );
				}
				else
				{
					sc.ChangeScriptLoadOrder( item.ProgID, iPosDelta );
				}

			}
			catch
			{
				// The order stays as it was, and the caller leaves its list as it is.
				bOK = false;
			}

			return bOK;
		}

		// The GetScriptManager method will return a ScriptManager on
		// success, otherwise it will return NULL.
		private evlatra.IScriptManager GetScriptManager()
		{
			// A new ZoomText object is created on every call, and a failure shows a message box
			// before returning null, so a missing install can raise one box per call.
			try
			{
				// First, we must create the ZoomText object.
				evlatra.ZoomText objZT = new evlatra.ZoomText();

				// Now get and return the script manager.
				return objZT.ScriptManager;

			}
			catch
			{
				// The manager was not found.  Alert the user and return null.

				// Note:  This should only happen if the user is running Script
				// Manager WITHOUT ZoomText installed on their system.  In this
				// case, the script manager will still launch correctly, but
				// will not be able to do anything.
				System.Windows.Forms.MessageBox.Show(
					ScriptManager.ScriptMan.Error_MissingComponent,
					ScriptManager.ScriptMan.Info_MessageBoxTitle );

				// Callers dereference this null inside their own try blocks, so the error surfaces
				// as their catch result.
				return null;

			}
		}

		// The GetScriptConfiguration method will return a ScriptConfiguration
		// on success, otherwise it will return NULL.  This is a new object every 
		// time, so we don't have to worry about freeing it ourselves.  Just
		// let it go out of scope.
		private evlatra.IScriptConfiguration2 GetScriptConfiguration()
		{
			// Every public method calls this, so without ZoomText each action shows the missing
			// component message and then takes its own fallback.
			try
			{
				// First, we must create the ZoomText object.
				evlatra.ZoomText objZT = new evlatra.ZoomText();

				// Now get and return the script configuration.
				return objZT.ScriptConfiguration;

			}
			catch
			{
				// The configuration was not found.  Alert the user and return null.

				// Note:  This should only happen if the user is running Script
				// Manager WITHOUT ZoomText installed on their system.  In this
				// case, the script manager will still launch correctly, but
				// will not be able to do anything.
				System.Windows.Forms.MessageBox.Show(
					ScriptManager.ScriptMan.Error_MissingComponent,
					ScriptManager.ScriptMan.Info_MessageBoxTitle );

				return null;

			}
		}

		// Return the sample scripts folder.
		public string GetSampleScriptsFolder( )
		{
			try
			{
				evlatra.ZoomText objZT = new evlatra.ZoomText();
				return objZT.Settings.SampleScriptsFolder;
			}
			catch
			{
				// An empty string, not null, signals that the folder is unknown.
				return "";
			}
		}

		// Return the Shared scripts folder.
		public string GetSharedScriptsFolder( )
		{
			try
			{
				evlatra.ZoomText objZT = new evlatra.ZoomText();
				return objZT.Settings.SharedScriptsFolder;
			}
			catch
			{
				return "";
			}
		}

		// Return the My scripts folder.
		public string GetMyScriptsFolder( )
		{
			try
			{
				evlatra.ZoomText objZT = new evlatra.ZoomText();
				return objZT.Settings.MyScriptsFolder;
			}
			catch
			{
				return "";
			}
		}

		// Return the last script folder.
		public string GetLastScriptsFolder( )
		{
			try
			{
				evlatra.ZoomText objZT = new evlatra.ZoomText();
				// Falls back to My scripts folder when no LastFolder setting exists.
				return objZT.Settings.GetScriptSetting( "LastFolder",
					GetMyScriptsFolder() );
			}
			catch
			{
				return GetMyScriptsFolder();
			}
		}

		// Set the last script folder.
		public void SetLastScriptsFolder( string strFolder )
		{
			try
			{
				evlatra.ZoomText objZT = new evlatra.ZoomText();
				objZT.Settings.SetScriptSetting( "LastFolder", strFolder );
			}
			catch
			{

			}
		}

		// Check to see if ZoomText is available.
		public bool IsZoomTextAvailable()
		{
			try
			{
				// Only creation of the COM object is tested; the object itself is not used.
				new evlatra.ZoomText();
				return true;
			}
			catch
			{
				return false;
			}
		}

		// Provide a nicely formatted version of the script information.
		public string FormattedInformation(
			ScriptData scriptItem )
		{
			try
			{
				// Get the script information from ZoomText.
				evlatra.IScriptInformation scriptInfo =
					GetScriptInformation( scriptItem );

				// Any failure while fetching the info yields the "not found" text instead of a
				// partial result.
				return FormattedInformation( scriptInfo,
					ScriptInitialized( scriptItem ) );
			}
			catch
			{
				return ScriptManager.ScriptMan.Info_InfoNotFound;
			}
		}

		public string FormattedInformation(
			evlatra.IScriptInformation scriptInfo,
			bool bInitialized )
		{
			string strInformation;

			try
			{
				// If it's not initialized, then this doesn't matter.
				if ( bInitialized == false )
				{
					strInformation = ScriptMan.ScriptInfo_ErrorInit;
					strInformation += "\n";
				}
				else
				{
					strInformation = "";
				}

				// Each field is added only when it is non-empty. A null field throws, and the
				// catch then replaces the whole text with the "not found" message.
				if ( scriptInfo.Date.Length > 0 )
				{
					strInformation +=
						ScriptMan.ScriptInfo_Date + "\t\t" +
						scriptInfo.Date + "\n";
				}
				if ( scriptInfo.Version.Length > 0 )
				{
					strInformation +=
						ScriptMan.ScriptInfo_Version + "\t\t" +
						scriptInfo.Version + "\n";
				}
				if ( scriptInfo.Description.Length > 0 )
				{
					// The description starts on its own line and ends with a blank line, setting
					// it apart from the contact fields.
					strInformation +=
						ScriptMan.ScriptInfo_Description + "\t\t\n" +
						scriptInfo.Description + "\n\n";
				}
				if ( scriptInfo.Author.Length > 0 )
				{
					strInformation +=
						ScriptMan.ScriptInfo_Author + "\t\t" +
						scriptInfo.Author + "\n";
				}
				// Address lines carry no label; the leading tabs line them up under the author
				// value.
				if ( scriptInfo.Address1.Length > 0 )
				{
					strInformation +=
						"\t\t" + scriptInfo.Address1 + "\n";
				}
				if ( scriptInfo.Address2.Length > 0 )
				{
					strInformation +=
						"\t\t" + scriptInfo.Address2 + "\n";
				}
				if ( scriptInfo.Address3.Length > 0 )
				{
					strInformation +=
						"\t\t" + scriptInfo.Address3 + "\n";
				}
				if ( scriptInfo.Email.Length > 0 )
				{
					strInformation +=
						ScriptMan.ScriptInfo_Email + "\t\t" +
						scriptInfo.Email + "\n";
				}
				if ( scriptInfo.Website.Length > 0 )
				{
					strInformation +=
						ScriptMan.ScriptInfo_Website + "\t\t" +
						scriptInfo.Website + "\n";
				}
				if ( scriptInfo.Phone.Length > 0 )
				{
					strInformation +=
						ScriptMan.ScriptInfo_Phone + "\t\t" +
						scriptInfo.Phone + "\n";
				}
				if ( scriptInfo.Copyright.Length > 0 )
				{
					strInformation +=
						ScriptMan.ScriptInfo_Copyright + "\t\t" +
						scriptInfo.Copyright + "\n";
				}
			}
			catch
			{
				strInformation = ScriptMan.Info_InfoNotFound;
			}

			// Return the information.
			return strInformation;
		}

		// Return program folder location.
		public string GetProgramFolder()
		{
			// Stays null when ZoomText is unavailable, unlike the folder getters, which return an
			// empty string.
			string strProgFolder = null;

			try
			{
				evlatra.ZoomText objZT = new evlatra.ZoomText();

				strProgFolder = objZT.Settings.ProgramFolder;
			}
			catch
			{
				// Do nothing
			}

			return strProgFolder;
		}
	}
}
