using System;
using Microsoft.Win32;

namespace Allador.Windows.Controls
{
	/*----------------------------------------------------
	Reads and writes settings in the registry.  A key is
	a path such as "Company\\Product\\ListName", kept
	under HKEY_CURRENT_USER\Software for Scope.User.
	A value that isn't there gives the default.
	----------------------------------------------------*/
	public static class CConfigurationManager
	{
		public enum Scope
		{
			User
		}

		public static string ReadConfigString(Scope scope, string sKey, string sValueName, string sDefault)
		{
			return Convert.ToString(ReadConfigValue(sKey, sValueName, sDefault));
		}

		public static int ReadConfigInt(Scope scope, string sKey, string sValueName, int nDefault)
		{
			// A stored string is parsed; a value that isn't a number throws FormatException
			// instead of giving the default.
			return Convert.ToInt32(ReadConfigValue(sKey, sValueName, nDefault));
		}

		public static void WriteConfigString(Scope scope, string sKey, string sValueName, string sValue)
		{
			WriteConfigValue(sKey, sValueName, sValue);
		}

		public static void WriteConfigInt(Scope scope, string sKey, string sValueName, int nValue)
		{
			WriteConfigValue(sKey, sValueName, nValue);
		}

		#region helper functions
		// Scope.User is the only scope, so every key lives under the current user's hive
		private static object ReadConfigValue(string sKey, string sValueName, object oDefault)
		{
			using(RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\" + sKey))
			{
				// A missing key and a missing value both give the default.
				return key == null ? oDefault : key.GetValue(sValueName, oDefault);
			}
		}

		private static void WriteConfigValue(string sKey, string sValueName, object oValue)
		{
			// CreateSubKey makes any missing levels of the path, or opens the existing key for
			// writing.
			using(RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\" + sKey))
			{
				// The kind follows the .NET type: an int is stored as a DWORD and a string as a
				// string value.
				key.SetValue(sValueName, oValue);
			}
		}
		#endregion
	}
}
