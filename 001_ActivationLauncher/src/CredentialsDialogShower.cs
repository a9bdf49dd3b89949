/*
 * Trims the text for a credentials dialog to at most 100 characters and shows that dialog.
 * FormatMessage fills in a format string and shortens the inserted realm first, then the server
 * name, one character at a time until the result fits; it throws when the result still exceeds 100
 * characters with both shortened to empty. CheckTarget and CheckCaption cut their text to 100
 * characters and turn null into an empty string. ShowDialog opens the dialog with the given user
 * name and returns its result, passing back the entered name and password only when the user
 * confirms.
 */
using System;
using System.Reflection;
using log4net;
using SoldaTix.Network;
using System.Windows;

namespace ActivationLauncher
{
    public class CredentialsDialogShower : ICredentialsDialogShower
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This is read once when the type is initialised, so a later change to the logger's level
        /// does not change whether errors are logged here.
        /// </summary>
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;

        public string FormatMessage(string messageFormat, string responseServer, string realm)
        {
            string message = string.Format(messageFormat, responseServer, realm);
            // Example: a 105-character message whose format inserts realm once loses five trailing
            // characters of realm and comes out at exactly 100.
            while (message.Length > 100 && !string.IsNullOrEmpty(realm))
            {
                realm = realm.Remove(realm.Length - 1);
                message = string.Format(messageFormat, responseServer, realm);
            }

            // The server name is shortened only once realm is empty and the message is still too
            // long.
            while (message.Length > 100 && !string.IsNullOrEmpty(responseServer))
            {
                responseServer = responseServer.Remove(responseServer.Length - 1);
                message = string.Format(messageFormat, responseServer, realm);
            }

            // Reached only when both inserted values have been cut to empty and the format text
            // alone is still longer than 100 characters.
            if (message.Length > 100)
            {
                throw new ArgumentException(string.Format("The message has a maximum length of {0} characters.", 100), "messageFormat");
            }

            return message;
        }

        public string FormatMessage(string messageFormat, string responseServer)
        {
            string message = string.Format(messageFormat, responseServer);
            while (message.Length > 100 && !string.IsNullOrEmpty(responseServer))
            {
                responseServer = responseServer.Remove(responseServer.Length - 1);
                message = string.Format(messageFormat, responseServer);
            }

            if (message.Length > 100)
            {
                throw new ArgumentException(string.Format("The message has a maximum length of {0} characters.", 100), "messageFormat");
            }

            return message;
        }

        public string CheckTarget(string target)
        {
            // Drops one trailing character per pass, so a 130-character target ends as its first
            // 100 characters.
            while (!string.IsNullOrEmpty(target) && target.Length > 100)
            {
                target = target.Remove(target.Length - 1);
            }

            return target ?? string.Empty;
        }

        public string CheckCaption(string caption)
        {
            while (!string.IsNullOrEmpty(caption) && caption.Length > 100)
            {
                caption = caption.Remove(caption.Length - 1);
            }

            return caption ?? string.Empty;
        }

        public delegate bool? ShowDialogDelegate(string target, string caption, string message, ref string userName, out string password);

        public bool? ShowDialog(string target, string caption, string message, ref string userName, out string password)
        {
            // result stays null when creating or showing the dialog throws; the error is logged
            // and the caller receives null.
            bool? result = null;
            CredentialsDialog credentialsDialog = null;

            try
            {
                credentialsDialog = new CredentialsDialog(target, caption, message)
                {
                    AlwaysDisplay = true,
                    ExcludeCertificates = true,
                    Persist = false
                };

                result = credentialsDialog.Show(userName);

            }
            catch (Exception exc)
            {
                if (IsLogErrorEnabled)
                {
                    Log.ErrorFormat("Got an error while showing credentials dialog:{0}{1}", Environment.NewLine, exc);
                }
            }

            // password is an out parameter, so it must be assigned on every path; it stays null,
            // and userName keeps its incoming value, unless the dialog returns true.
            password = null;

            if (result == true)
            {
                userName = credentialsDialog.Name;
                password = credentialsDialog.Password;
            }

            return result;
        }
    }
}
