/*
 * Pattern string that registers CommonApplicationPathConverter under its name, so configuration
 * patterns can expand it.
 */
using log4net.Util;

namespace WombatUpdate.Log4net
{
  public class CommonApplicationPathConverterPatternString : PatternString
  {
    public CommonApplicationPathConverterPatternString()
    {
      AddConverter("CommonApplicationPathConverter", typeof(CommonApplicationPathConverter));
    }
  }
}
