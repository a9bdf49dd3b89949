using ActivationLauncher;

namespace SoldaTix.Diagnostics
{
    /// <summary>
    /// Asks the user for the registration details; null when cancelled.
    /// </summary>
    public interface IRegistrationLauncher
    {
        IUserRegistrationInfo ShowRegistrationDialog(out bool cancelled);
    }
}
