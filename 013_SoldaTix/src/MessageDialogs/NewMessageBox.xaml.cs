/*
 * Code-behind for a message window that the static Show overloads open modally and report through
 * Result. The shorter overloads fill in an empty title, empty details and the Ok button, then
 * delegate to the full one. That full overload builds the window, attaches a
 * NewMessageBoxViewModel that sets Result when a button command runs, keeps the window topmost,
 * blocks in ShowDialog and returns Result. Pressing the left mouse button where the handler is
 * attached drags the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using log4net;
using SoldaTix.MessageBox;
using MessageBoxResult = SoldaTix.MessageBox.MessageBoxResult;

namespace SoldaTix.MessageDialogs
{
	/// <summary>
	/// Interaction logic for NewMessageBox.xaml
	/// </summary>
	public partial class NewMessageBox : Window
	{
		/// <summary>
		/// Holds one reference per thread to the last window opened by Show, and each call
		/// overwrites it.
		/// </summary>
		[ThreadStatic]
		private static NewMessageBox _messageBox;

		public NewMessageBox()
		{
			InitializeComponent();
		}

    /// <summary>
    /// The main window becomes Owner only while it is active, so an inactive one leaves the box
    /// without an owner.
    /// </summary>
    public NewMessageBox(Window mainWindow)
		{
			InitializeComponent();

      if (mainWindow.IsActive)
        Owner = mainWindow;
		}

		#region Public Properties

		/// <summary>
		/// Set by the view model's commands before they close the window. It keeps the default
		/// value of MessageBoxResult if the window is closed another way.
		/// </summary>
		public MessageBoxResult Result { get; set; }

		#endregion

		#region Public Functions

		public static MessageBoxResult Show(Window mainWindow, string message, EMessageBoxType messageType)
		{
			return Show(mainWindow, string.Empty, message, string.Empty, MessageBoxButtons.Ok, messageType);
		}

		public static MessageBoxResult Show(Window mainWindow, string title, string message, EMessageBoxType messageType)
		{
			return Show(mainWindow, title, message, string.Empty, MessageBoxButtons.Ok, messageType);
		}

		public static MessageBoxResult Show(Window mainWindow, string title, string message, string details, EMessageBoxType messageType)
		{
			return Show(mainWindow, title, message, details, MessageBoxButtons.Ok, messageType);
		}

		public static MessageBoxResult Show(Window mainWindow, string title, string message, MessageBoxButtons buttonOption, EMessageBoxType messageType)
		{
			return Show(mainWindow, title, message, string.Empty, buttonOption, messageType);
		}

		public static MessageBoxResult Show(Window mainWindow, string title, string message, string details, MessageBoxButtons buttonOption, EMessageBoxType messageType)
		{
			var messageBox = new NewMessageBox(mainWindow);
			_messageBox = messageBox;
			var viewModel = new NewMessageBoxViewModel(_messageBox, title, message, details, buttonOption, messageType);
			_messageBox.DataContext = viewModel;
      _messageBox.Topmost = true;
			_messageBox.ShowDialog();
			// Reads from the local variable rather than _messageBox, so a nested Show on the same
			// thread that replaces the static field does not change this result.
			return messageBox.Result;
		}
		#endregion

		private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove requires the left button to be held down, which is the case inside this
			// handler.
			this.DragMove();
		}
	}
}
