using System;
using System.IO;
using log4net.Util;

namespace WombatUpdate.Log4net
{
  /// <summary>
  /// Replaces the CommonApplicationPath literal with the absolute path to All Users Applications Data <see cref="Environment.SpecialFolder.CommonApplicationData"/>.
  /// </summary>
  public class CommonApplicationPathConverter : PatternConverter
  {
    /// <summary>
    /// Writes the machine-wide application data folder, not the per-user one, so every account
    /// resolves the same log path.
    /// </summary>
    protected override void Convert(TextWriter writer, object state)
    {
      writer.Write(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
    }
  }
}
