/*
 * Starts the external activation program that sits beside the running executable and passes it
 * four command-line arguments: product code, product name, number and culture. The file and
 * process helpers come in through the constructor, and the parameterless constructor supplies the
 * default implementations.
 */
using System.IO;
using SoldaTix.Utility;

namespace Activation
{
  public class ActivationLauncherModel
  {
    private const string ActivationLauncherExeName = "Activate.exe";

    private readonly IProcessFactory _processFactory;
    private readonly IFileUtils _fileUtils;

    public ActivationLauncherModel(IProcessFactory processFactory, IFileUtils fileUtils)
    {
      _processFactory = processFactory;
      _fileUtils = fileUtils;
    }

    public ActivationLauncherModel() : this(new ProcessFactory(), new FileUtils()) { }

    public virtual void LaunchActivationLauncher(string productCode, string productName, 
      string cboNumber, string culture)
    {
      var fullAppPath = Path.Combine(_fileUtils.GetExecutingDirectory(), ActivationLauncherExeName);

      // If the program is missing, the method stops here with a FileNotFoundException whose
      // message is the full path, before any process object is created.
      if (!_fileUtils.FileExist(fullAppPath))
      {
        throw new FileNotFoundException(fullAppPath);
      }

      var proc = _processFactory.Create();
      // Each value is quoted so that a value containing spaces, such as a product name, stays a
      // single argument.
      var args = string.Format("{0} {1} {2} {3}", 
        StringUtils.AddToFrontAndBack(productCode, @""""),
        StringUtils.AddToFrontAndBack(productName, @""""),
        StringUtils.AddToFrontAndBack(cboNumber, @""""),
        StringUtils.AddToFrontAndBack(culture, @""""));

      proc.StartInfo = _processFactory.CreateStartInfo(fullAppPath, args);
      proc.StartAndWait();
    }
  }
}
