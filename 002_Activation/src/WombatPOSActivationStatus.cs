/*
 * Fixes the status checks to the main product code, optionally with a supplied library wrapper.
 */
namespace Activation
{
  public class WombatPOSActivationStatus : ActivationStatus
  {
    public WombatPOSActivationStatus()
      : base(WombatProductCode) 
    { }

    public WombatPOSActivationStatus(XdbmgrWrapper softlocxWrapper)
      : base(WombatProductCode, softlocxWrapper)
    { }
  }
}
