using System;

namespace ScriptManager
{
	// This class will define the script object that is put in the list.
	// This should be derived from object so that it can be stored as an item.
	public class ScriptData
	{
		/// <summary>
		/// Exactly one of Path and ProgID is set by the constructors; the other members test which
		/// one is null to decide which identifier to pass on.
		/// </summary>
		private string m_strPath; // Will be NULL if this is a scriptcomponent
		private string m_strProgID; // Will be NULL if this is a scriptfile
		private string m_strMethod; // Only valid for scriptcomponents

		public ScriptData()
		{
		}

		public ScriptData( string strPath )
		{
			m_strPath = strPath;
		}

		/// <summary>
		/// Script components are keyed by ProgID; GetScriptData passes an empty method here.
		/// </summary>
		public ScriptData( string strProgID, string strMethod )
		{
			m_strProgID = strProgID;
			m_strMethod = strMethod;
		}

		public string Path
		{
			get
			{
				return m_strPath;
			}
			set
			{
				m_strPath = value;
			}
		}

		public string ProgID
		{
			get
			{
				return m_strProgID;
			}
			set
			{
				m_strProgID = value;
			}
		}

		public string Method
		{
			get
			{
				return m_strMethod;
			}
			set
			{
				m_strMethod = value;
			}
		}

		public string Name
		{
			get
			{
				return GetScriptName();
			}
		}

		/// <summary>
		/// Returns the file name after the last backslash, so "C:\\Scripts\\a.szx" gives "a.szx"; a
		/// path with no backslash is returned whole. A component returns its ProgID, and an empty
		/// item returns null.
		/// </summary>
		public string GetScriptName()
		{
			if ( m_strPath != null )
			{
				int pos = m_strPath.LastIndexOf( '\\' );
				if ( pos != -1 )
				{
					return m_strPath.Substring( pos + 1 ); // Return the portion after the last '\'
				}
				else
				{
					return m_strPath; // Return the entire string.
				}
			}
			else if ( m_strProgID != null )
			{
				return m_strProgID;
			}
			else
			{
				return null;
			}

		}

	}
}
