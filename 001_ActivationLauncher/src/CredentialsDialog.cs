/*
 * Wraps one call to the Windows credentials prompt. Show builds the caption and message structure,
 * sets the flags from the three settings and fills the name buffer with the suggested user name.
 * It then maps the prompt's result code to true, false or an exception. Name and Password are set
 * only on OK, so after a cancel they keep what an earlier Show left, or null.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ActivationLauncher
{
    /// <summary>
    /// The Windows credentials prompt (credui.dll CredUIPromptForCredentials) for a generic
    /// target. Show gives true on OK, false on Cancel; Name and Password then hold what was typed.
    /// Where credui.dll is absent (not Windows) Show throws DllNotFoundException.
    /// </summary>
    public class CredentialsDialog
    {
        /// <summary>
        /// Buffer sizes in characters; the same numbers are passed to the prompt as the most it may
        /// write into each buffer.
        /// </summary>
        private const int MaxUserNameLength = 513;
        private const int MaxPasswordLength = 256;
        private const int NoError = 0;
        /// <summary>
        /// Show maps this result to false and throws for any other non-zero code.
        /// </summary>
        private const int ErrorCancelled = 1223;

        [Flags]
        private enum CredUiFlags
        {
            DoNotPersist = 0x2,
            ExcludeCertificates = 0x8,
            AlwaysShowUi = 0x80,
            GenericCredentials = 0x40000,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CredUiInfo
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [DllImport("credui.dll", CharSet = CharSet.Unicode, EntryPoint = "CredUIPromptForCredentialsW")]
        private static extern int CredUIPromptForCredentials(ref CredUiInfo uiInfo, string targetName, IntPtr reserved,
            int authError, StringBuilder userName, int userNameMaxChars, StringBuilder password, int passwordMaxChars,
            ref bool save, CredUiFlags flags);

        private readonly string _target;
        private readonly string _caption;
        private readonly string _message;

        public CredentialsDialog(string target, string caption, string message)
        {
            _target = target;
            _caption = caption;
            _message = message;
        }

        public bool AlwaysDisplay { get; set; }
        public bool ExcludeCertificates { get; set; }
        public bool Persist { get; set; }

        public string Name { get; private set; }
        public string Password { get; private set; }

        public bool? Show(string userName)
        {
            var info = new CredUiInfo { pszCaptionText = _caption, pszMessageText = _message };
            // The prompt needs the structure's own size, so this is set after the initializer
            // fills in the strings. The parent window and banner stay zero.
            info.cbSize = Marshal.SizeOf(info);

            var flags = CredUiFlags.GenericCredentials;
            if (AlwaysDisplay) flags |= CredUiFlags.AlwaysShowUi;
            if (ExcludeCertificates) flags |= CredUiFlags.ExcludeCertificates;
            // Without Persist, DoNotPersist asks the prompt not to store what was typed; save
            // starts from the same setting.
            if (!Persist) flags |= CredUiFlags.DoNotPersist;

            // The suggested user name is shown as the prompt's default, and null becomes an empty
            // box.
            var name = new StringBuilder(userName ?? string.Empty, MaxUserNameLength);
            var password = new StringBuilder(MaxPasswordLength);
            bool save = Persist;

            int result = CredUIPromptForCredentials(ref info, _target, IntPtr.Zero, 0, name, MaxUserNameLength,
                password, MaxPasswordLength, ref save, flags);
            switch (result)
            {
                case NoError:
                    Name = name.ToString();
                    Password = password.ToString();
                    return true;
                case ErrorCancelled:
                    return false;
                default:
                    throw new InvalidOperationException("The credentials prompt failed with error " + result);
            }
        }
    }
}
