/*
 * Wraps two native license-library calls and turns their raw results into a trial day count, a
 * license status and an options value. Status and options both come from the same CheckLicense
 * integer: its top four bits hold the status and the remaining bits hold the options.
 */
using System;
using System.Runtime.InteropServices;
using log4net;
using SoldaTix.Utility;

namespace Activation
{
  public enum ELicenseStatus
  {
    DllNotRegistered = -1,
    Error = 0,
    Expired = 1,
    Trial = 2,
    Licensed = 3
  }

  public enum EInstalledPackageLevel
  {
    NotActivated = 0,
    Lookup = 1,
    Search = 2,
    Match = 3,
    Unknown = 4
  }

  public class XdbmgrWrapper
  {
    private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(XdbmgrWrapper));

    public static int WombatProductVersion = 2;
    public static int WombatAUIProductVersion = 1;
    public static int WombatLabProductVersion = 1;
    public static int WombatLabAUIProductVersion = 1;

    [DllImport("Xdbmgr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl,
      ExactSpelling = true)]
    public static extern int CheckLicense(string pProdCode, string pProdName, int show);

    [DllImport("Xdbmgr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl,
      ExactSpelling = true)]
    public static extern void GetTimeLeft(string pProdCode, string pTimeLeftOut, int iBufferSize);

    public virtual int GetTrialDaysRemaining(string productCode)
    {
      const int bufferSize = 4;
      var numberString = new string(' ', bufferSize);
      GetTimeLeft(productCode, numberString, bufferSize);
      // The library returns strings like "30 " with a space.
      if (numberString.Contains(" "))
        numberString = StringUtils.Before(numberString, " ");

      int i;
      // If the text is not a number, i is left at 0, so the caller gets zero days after the error
      // is logged.
      if (!int.TryParse(numberString, out i))
      {
          Log.ErrorFormat("Could not convert {0} to an integer", numberString);
      }

      return i;
    }

    public virtual ELicenseStatus GetLicenseStatus(string productCode)
    {
      // The shift is arithmetic, so a result with bit 31 set, such as 0xF0000000, becomes -1,
      // which is DllNotRegistered.
      int code = CheckLicense(productCode, "", 0);
      // Extract the status bits (28-31) and return
      return (ELicenseStatus)(code >> 28);
    }

    public virtual int GetInstalledOptionsCode(string productCode)
    {
      // Example: 0x30000019 keeps 0x19 = 25 after masking, and 25 % 100 stays 25. Because the
      // masked value is never negative, the result is always in the range 0 to 99.
      int rslt = CheckLicense(productCode, "", 0);

      // Mask bits 0-27, then take modulo of 100
      return (rslt & 0xFFFFFFF) % 100;
    }
  }
}
