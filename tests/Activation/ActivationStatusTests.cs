using Activation;
using Xunit;

namespace Tests.Activation
{
    /// <summary>
    /// The status classes as a host creates them, asking the licence library (here its refusing
    /// stand-in, stubs/Xdbmgr) through XdbmgrWrapper.
    /// </summary>
    public class ActivationStatusTests
    {
        [Fact]
        public void RefusedLicenceGivesNoLicenceNoPackageNoOptionsForBothProducts()
        {
            foreach (IActivationStatus status in new IActivationStatus[] { new WombatPOSActivationStatus(), new WombatLabActivationStatus() })
            {
                Assert.False(status.IsWombatLicensed());
                Assert.Equal(EInstalledPackageLevel.NotActivated, status.GetInstalledPackageLevel());
                Assert.False(status.IsCompetitiveInstrumentsOptionEnabled());
                Assert.False(status.IsCapsureConnectionOptionEnabled());
                Assert.Equal(0, status.GetTrialDaysRemaining());
            }
        }
    }
}
