/*
 * Declares the kinds, button sets and results of a message box, and two interfaces through which
 * callers show messages, ask yes/no/cancel questions and pick files or folders.
 */
using System;

namespace SoldaTix.MessageBox
{
    public enum EMessageBoxType
    {
        Information,
        Warning,
        Error,
        Question,
    }

    public enum MessageBoxButtons
    {
        Ok,
        YesNo,
        YesNoCancel,
        OkClose,
    }

    /// <summary>
    /// The result a caller gets back from the yes/no/cancel methods of IMessageShower.
    /// </summary>
    public enum MessageBoxResult
    {
        Ok,
        Yes,
        No,
        Cancel,
        Close,
    }

    /// <summary>
    /// Shows error, information and question messages to the user.
    /// </summary>
    public interface IMessageShower
    {
        void ShowError(string errorMessage);
        void ShowError(string errorMessage, string details);
        void ShowError(string errorMessage, string details, string errorNumber);
        void ShowMessage(string message);
        void ShowMessage(string title, string message);
        void ShowWarning(string message);
        void ShowWarning(string title, string message);
        MessageBoxResult ShowYesNoCancelMessage(string title, string message);
        MessageBoxResult ShowYesNoCancelMessage(string message);
        MessageBoxResult ShowYesNoMessage(string message);
        /// <summary>
        /// These overloads label their own buttons and return an int instead of a MessageBoxResult.
        /// </summary>
        int ShowMessageWithButtons(string msgText, string firstButton, string secondButton, EMessageBoxType messageBoxType);
        int ShowMessageWithButtons(string msgText, string firstButton, string secondButton, string thirdButton, EMessageBoxType messageBoxType);
        /// <summary>
        /// Hands back through the out parameter an action the caller can invoke later to close the
        /// box from code; cancelledAction is a callback that receives an int.
        /// </summary>
        void ShowCancelMessageWithCloseAction(string messagText, string cancelText, Action<int> cancelledAction, out Action closeMessageBoxAction);
        void ShowMessageBoxWithCloseAction(string msgText, string firstButon, string seconcdButton, EMessageBoxType messageBoxType, Action<int> buttonPressedAction, out Action closeAction);
    }

    /// <summary>
    /// Lets the user pick a folder or file; an empty string means cancelled.
    /// </summary>
    public interface IFileBrowserShower
    {
        string PopupFolderDialog(string defaultDirectory = "");
        string PopupOpenFileDialog(string title, string defaultExtension, string filter, string defaultDirectory);
        /// <summary>
        /// Overloads without defaultDirectory leave the starting folder to the implementation.
        /// </summary>
        string PopupOpenFileDialog(string title, string defaultExtension, string filter);
        string PopupSaveFileDialog(string title, string defaultExtension, string filter);
        string PopupSaveFileDialog(string title, string defaultExtension, string filter, string defaultDirectory);
    }
}
