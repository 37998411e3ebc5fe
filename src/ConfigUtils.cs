namespace Intuit.Spc.Foundations.PrimarySpecific.Config
{
    using System;
    using System.IO;

    using Intuit.Spc.Foundations.Portability;


  public class ConfigUtils
  {
    /// <summary>
    /// Is this string empty, null, or nothing but whitespace?
    /// </summary>
    /// <param name="theString">string to check</param>
    /// <returns>False if there is something meaningful in this string.  True if this string is empty, null, or nothing but whitespace.</returns>
    public static bool IsStringBlank(string theString) {
      if (theString == null || theString.Trim().Length == 0) {
        return true;
			}
      return false;
		}

    public static string GetDefaultApplicationConfigurationFile()
    {
			return AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
    }

    // The application folder is equiv to the configuration root
    private static string GetConfigurationRoot() {
      string appDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
			return appDir;
    }

    /// <summary>
    /// Get the full path of the supplied file name, resolved against the ConfigurationRoot directory.
    /// </summary>
    /// <param name="fileName">a filename (by itself, or a relative path), e.g. "smoke.txt", "conf/extra-config.xsd"</param>
    /// <returns>An absolute filename, e.g. "c:\inetpub\conf\extra-config.xsd"</returns>
    public static string GetConfigurationFilePath(string fileName)
    {
	    SpcfParamValidator.CheckIsNotNull(fileName, "fileName");

      // Any path containing '~' is rejected before it is combined.
      if (fileName.IndexOf('~') != -1)
      {
        throw new NotSupportedException("The CMS does not support ~ in file names: " + fileName);
      }
  
		  string configRoot     = GetConfigurationRoot();
		  // Surrounding whitespace is trimmed first. If fileName is rooted, Path.Combine returns
		  // it unchanged and the configuration root is ignored.
		  string uriString      = Path.Combine(configRoot, fileName.Trim());
			// GetFullPath collapses ".." segments, so a relative name can resolve outside the
			// configuration root.
			return Path.GetFullPath(uriString);
    }
  }

}
