namespace SoldaTix.Network
{
    /// <summary>
    /// Asks the user for proxy credentials; the shower keeps target, caption and message within
    /// the dialog's limits. Implemented by the activation tool's CredentialsDialogShower.
    /// </summary>
    public interface ICredentialsDialogShower
    {
        string FormatMessage(string messageFormat, string responseServer, string realm);
        string FormatMessage(string messageFormat, string responseServer);
        string CheckTarget(string target);
        string CheckCaption(string caption);
        bool? ShowDialog(string target, string caption, string message, ref string userName, out string password);
    }
}
