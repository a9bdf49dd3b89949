/*
 * Fixes the status checks to the lab product code, optionally with a supplied library wrapper.
 */
namespace Activation
{
  public class WombatLabActivationStatus : ActivationStatus
  {
    public WombatLabActivationStatus() 
      : base(WombatLabProductCode)
    { }

    public WombatLabActivationStatus(XdbmgrWrapper softlocxWrapper) 
      : base(WombatLabProductCode, softlocxWrapper)
    { }
  }
}
