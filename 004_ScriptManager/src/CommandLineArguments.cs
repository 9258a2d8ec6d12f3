using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ScriptManager
{
	/// <summary>
	/// Reads named arguments given as -name=value or /name:value. The indexer gives the value of
	/// a name, or null when the name was not given.
	/// </summary>
	public class CommandLineArguments
	{
		private static readonly Regex ArgumentPattern = new Regex( @"^(?:-|/)(?<name>\w+)[=:](?<value>.*)$" );

		private Dictionary<string, string> m_arguments = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

		public CommandLineArguments( string[] args )
		{
			foreach ( string arg in args )
			{
				Match match = ArgumentPattern.Match( arg );
				if ( match.Success )
				{
					// A later value of the same name wins.
					m_arguments[match.Groups["name"].Value] = match.Groups["value"].Value;
				}
			}
		}

		public string this[string name]
		{
			get
			{
				string value;
				return m_arguments.TryGetValue( name, out value ) ? value : null;
			}
		}
	}
}
