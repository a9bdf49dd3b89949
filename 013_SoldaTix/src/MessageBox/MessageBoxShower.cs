/*
 * Routes the application's message, error and file prompts to its custom dialog windows, each
 * owned by the main window passed to the constructor. Errors go to ErrorMessage, plain, warning
 * and question boxes go to NewMessageBox, and boxes with custom buttons go to
 * MessageBoxWithButtonsViewModel. Overloads without a title pass an empty one. Folder, open and
 * save prompts use Windows Forms dialogs and report cancellation as an empty string rather than
 * null.
 */
using System;
using System.Windows;

namespace SoldaTix.MessageBox
{
    using MessageDialogs;

    using SoldaTix.Properties;

    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
    using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
    using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
    using SoldaTix.Utility;

    public class MessageBoxShower : IMessageShower, IFileBrowserShower
    {
        /// <summary>
        /// Owner for every dialog this class opens; it is fixed at construction, so a different
        /// window needs a new shower.
        /// </summary>
        private readonly Window _mainWindow;

        public MessageBoxShower(Window mainWindow)
        {
            _mainWindow = mainWindow;
        }

        public void ShowError(string errorMessage)
        {
            ErrorMessage.Show(_mainWindow, errorMessage);
        }

        public void ShowError(string errorMessage, string details)
        {
            ErrorMessage.Show(_mainWindow, errorMessage, details);
        }

        public void ShowError(string errorMessage, string details, string errorNumber)
        {
            ErrorMessage.Show(_mainWindow, errorMessage, details, errorNumber);
        }

        public void ShowMessage(string message)
        {
            NewMessageBox.Show(_mainWindow, string.Empty, message, MessageBoxButtons.Ok,
                               EMessageBoxType.Information);
        }

        public void ShowMessage(string title, string message)
        {
            NewMessageBox.Show(_mainWindow, title, message, MessageBoxButtons.Ok,
                               EMessageBoxType.Information);
        }

        public void ShowWarning(string message)
        {
            NewMessageBox.Show(_mainWindow, string.Empty, message, MessageBoxButtons.Ok,
                               EMessageBoxType.Warning);
        }

        public void ShowWarning(string title, string message)
        {
            NewMessageBox.Show(_mainWindow, title, message, MessageBoxButtons.Ok,
                               EMessageBoxType.Warning);
        }

        public MessageBoxResult ShowYesNoCancelMessage(string title, string message)
        {
            return NewMessageBox.Show(_mainWindow, title, message, MessageBoxButtons.YesNoCancel,
                                      EMessageBoxType.Question);
        }

        public MessageBoxResult ShowYesNoCancelMessage(string message)
        {
            return NewMessageBox.Show(_mainWindow, string.Empty, message, MessageBoxButtons.YesNoCancel,
                                      EMessageBoxType.Question);
        }

        public MessageBoxResult ShowYesNoMessage(string message)
        {
            // Unlike the other untitled overloads, the yes/no box takes its title from the Confirm
            // resource instead of an empty string.
            return NewMessageBox.Show(_mainWindow, Resources.Confirm, message, MessageBoxButtons.YesNo,
                                      EMessageBoxType.Question);
        }

        public int ShowMessageWithButtons(string msgText, string firstButton, string secondButton, EMessageBoxType messageBoxType)
        {
            // The two-button form delegates with an empty label for the third button.
            return ShowMessageWithButtons(msgText, firstButton, secondButton, string.Empty, messageBoxType);
        }

        public int ShowMessageWithButtons(string msgText, string firstButton, string secondButton, string thirdButton,
            EMessageBoxType messageBoxType)
        {
            // The int returned is whatever the view model reports for the chosen button; this
            // class passes it through unchanged.
            return
                MessageBoxWithButtonsViewModel.ShowMessageDialog(_mainWindow, msgText, firstButton, secondButton, thirdButton,
                                                                 messageBoxType);
        }

        /// <summary>
        /// The cancel text fills the first button slot, the other two are empty and the type is
        /// Information. closeMessageBoxAction receives the Action produced by ShowMessageDialog,
        /// and cancelledAction is passed straight through to it.
        /// </summary>
        public void ShowCancelMessageWithCloseAction(string messagText, string cancelText, Action<int> cancelledAction, out Action closeMessageBoxAction)
        {
            MessageBoxWithButtonsViewModel.ShowMessageDialog(_mainWindow, messagText, cancelText, string.Empty, string.Empty, EMessageBoxType.Information, cancelledAction,
                                                             out closeMessageBoxAction, false);
        }

        /// <summary>
        /// Same call shape as the cancel variant, but with two labelled buttons, a caller-chosen
        /// type and buttonPressedAction as the callback.
        /// </summary>
        public void ShowMessageBoxWithCloseAction(string msgText, string firstButon, string seconcdButton, EMessageBoxType messageBoxType, Action<int> buttonPressedAction, out Action closeAction)
        {
            MessageBoxWithButtonsViewModel.ShowMessageDialog(_mainWindow, msgText, firstButon, seconcdButton, string.Empty, messageBoxType, buttonPressedAction,
                                                             out closeAction, false);
        }
        
        #region Shared Dialog Functions

        /// <summary>
        /// An empty defaultDirectory leaves SelectedPath at its default. Any result other than OK,
        /// such as Cancel, yields string.Empty, so callers test for empty rather than null.
        /// </summary>
        public string PopupFolderDialog(string defaultDirectory = "")
        {
            var folderDialog = new FolderBrowserDialog();
            if (!StringUtils.IsEmpty(defaultDirectory))
            {
                folderDialog.SelectedPath = defaultDirectory;
            }
            var result = folderDialog.ShowDialog();
            return result != System.Windows.Forms.DialogResult.OK ? string.Empty : folderDialog.SelectedPath;
        }

        /// <summary>
        /// RestoreDirectory makes the dialog put the process's current directory back after it
        /// closes; the overloads without defaultDirectory do not request this.
        /// </summary>
        public string PopupOpenFileDialog(string title, string defaultExtension, string filter, string defaultDirectory)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = title,
                DefaultExt = defaultExtension,
                Filter = filter,
                InitialDirectory = defaultDirectory,
                RestoreDirectory = true
            };

            return openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ? string.Empty : openFileDialog.FileName;
        }

        /// <summary>
        /// Opens without an initial directory or RestoreDirectory, so the dialog chooses its own
        /// starting folder.
        /// </summary>
        public string PopupOpenFileDialog(string title, string defaultExtension, string filter)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = title,
                DefaultExt = defaultExtension,
                Filter = filter
            };

            return openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ? string.Empty : openFileDialog.FileName;
        }

        /// <summary>
        /// Save counterpart of the open dialog; cancelling returns string.Empty.
        /// </summary>
        public string PopupSaveFileDialog(string title, string defaultExtension, string filter)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = title,
                DefaultExt = defaultExtension,
                Filter = filter
            };

            return saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ? string.Empty : saveFileDialog.FileName;
        }

        /// <summary>
        /// Like the shorter save overload, but it starts in defaultDirectory and restores the
        /// current directory afterwards.
        /// </summary>
        public string PopupSaveFileDialog(string title, string defaultExtension, string filter, string defaultDirectory)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = title,
                DefaultExt = defaultExtension,
                Filter = filter,
                InitialDirectory = defaultDirectory,
                RestoreDirectory = true
            };

            return saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ? string.Empty : saveFileDialog.FileName;
        }

        #endregion
    }
}
