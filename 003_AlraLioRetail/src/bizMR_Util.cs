using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;

namespace AlraLio.Retail
{
	internal class bizMR_Util
	{
		public bizMR_Util(){}

		/// <summary>
		/// Gives the AlraLio folder under the all-users application data folder; the folder is not
		/// created.
		/// </summary>
		public static void GetInstallDir(out string sInstallDir)
		{
			sInstallDir = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),
				"AlraLio" );
		}
		
		public static string GetLanguage()
		{
			return "English";
		}

		public static string GetSystemString( string stringID )
		{
			// Always throws, so callers must not depend on a result.
			throw new ApplicationException( "The method bizMR_Util::GetSystemString is no longer supported" );
		}
	}
}
