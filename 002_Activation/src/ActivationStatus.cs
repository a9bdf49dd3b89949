/*
 * Answers licensing questions for one product code by asking the wrapped native library, and the
 * subclasses fix which code is used. The package-level query and both option queries first require
 * a Licensed status, then read the options value from the library again. Nothing is cached, so
 * each answer reflects the library at the time of the call. The options value packs the package
 * level into its low three bits and two feature flags into bits 3 and 4.
 */
using log4net;

namespace Activation
{
  public interface IActivationStatus
  {
    bool IsWombatLicensed();
    int GetTrialDaysRemaining();
    EInstalledPackageLevel GetInstalledPackageLevel();
    bool IsCompetitiveInstrumentsOptionEnabled();
    bool IsCapsureConnectionOptionEnabled();
  }

  public class ActivationStatus : IActivationStatus
  {
    public static string WombatProductCode = "24001";
    public static string WombatProductCodeNoVersion = "2400"; 

    public static string WombatLabProductCode = "24201";
    public static string WombatLabProductCodeNoVersion = "2420";

    private readonly string _productCode;
    private readonly XdbmgrWrapper _softlocxWrapper;

    /// <summary>
    /// The constructors are protected, so only subclasses choose the product code. The wrapper
    /// parameter accepts a substitute, since the wrapper's methods are virtual.
    /// </summary>
    protected ActivationStatus(string productCode, XdbmgrWrapper softlocxWrapper)
    {
      _productCode = productCode;
      _softlocxWrapper = softlocxWrapper;
    }

    protected ActivationStatus(string productCode) 
      : this(productCode, new XdbmgrWrapper())
    { }

    public bool IsWombatLicensed()
    {
      ELicenseStatus status = _softlocxWrapper.GetLicenseStatus(_productCode);
      return status == ELicenseStatus.Licensed;
    }

    public int GetTrialDaysRemaining()
    {
      int trialDaysRemaining = _softlocxWrapper.GetTrialDaysRemaining(_productCode);
      return trialDaysRemaining;
    }

    public EInstalledPackageLevel GetInstalledPackageLevel()
    {
      if (!IsWombatLicensed())
      {
        return EInstalledPackageLevel.NotActivated;
      }
      int installedOptionsCode = _softlocxWrapper.GetInstalledOptionsCode(_productCode);

      // Example: an options value of 25 masks to 1, giving Lookup. Masked values of 0 or 4 through
      // 7 give Unknown.
      int packageLevelCode = installedOptionsCode & 0x7;  // Mask the lower three bits

      switch (packageLevelCode)
      {
        case 0x001:
          return EInstalledPackageLevel.Lookup;
        case 0x002:
          return EInstalledPackageLevel.Search;
        case 0x003:
          return EInstalledPackageLevel.Match;
        default:
          return EInstalledPackageLevel.Unknown;
      }
    }

    public bool IsCompetitiveInstrumentsOptionEnabled()
    {
      if (!IsWombatLicensed())
      {
        return false;
      }
      int installedOptionsCode = _softlocxWrapper.GetInstalledOptionsCode(_productCode);

      // This tests bit 3. With an options value of 25 this gives 8, so the option is on.
      int bit = installedOptionsCode & 0x8;

      return (bit > 0);
    }

    public bool IsCapsureConnectionOptionEnabled()
    {
      if (!IsWombatLicensed())
      {
        return false;
      }
      int installedOptionsCode = _softlocxWrapper.GetInstalledOptionsCode(_productCode);

      int bit = installedOptionsCode & 0x10;

      return (bit > 0);
    }
  }
}
