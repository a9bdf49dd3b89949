/*
 * A view model for a message window with up to three buttons, plus two static helpers that build
 * it, open the MessageBoxWithButtons window and report which button was pressed. Each button
 * command stores its index (0, 1 or 2) in ButtonPressed and then raises ButtonClicked. The helpers
 * subscribe to that event, either to pass the index to a caller's callback or to close the window.
 * A button is collapsed when IsEmpty is true for its text, and the message type decides which of
 * the four icon flags is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SoldaTix.MVVM;
using SoldaTix.Utility;
using System.Windows.Controls;
using SoldaTix.MessageBox;

namespace SoldaTix.MessageDialogs
{
	public class MessageBoxWithButtonsViewModel : ViewModelBase
	{
		/// <summary>
		/// Raised only after a command has stored its index in ButtonPressed, so handlers read the
		/// index that belongs to this click.
		/// </summary>
		public event Action ButtonClicked;

		/// <summary>
		/// The icon flags are changed only through the MessageType setter, which sets at most one
		/// of them to true.
		/// </summary>
		public bool WarningVisible { get; private set; }
		public bool InformationVisible { get; private set; }
		public bool ErrorVisible { get; private set; }
		public bool QuestionVisible { get; private set; }


		ICommand _firstCommand = null;
		public ICommand FirstCommand
		{
			get
			{
				return _firstCommand ?? (_firstCommand = new DelegateCommand(() =>
				{
					_buttonPressed = 0;
					if (ButtonClicked != null)
						ButtonClicked();
				}));
			}
		}

		ICommand _secondCommand = null;
		public ICommand SecondCommand
		{
			get
			{
				return _secondCommand ?? (_secondCommand = new DelegateCommand(() =>
				{
					_buttonPressed = 1;
					if (ButtonClicked != null)
						ButtonClicked();
				}));
			}
		}

		ICommand _thirdCommand = null;
		public ICommand ThirdCommand
		{
			get
			{
				return _thirdCommand ?? (_thirdCommand = new DelegateCommand(() =>
				{
					_buttonPressed = 2;
					if (ButtonClicked != null)
						ButtonClicked();
				}));
			}
		}

		Visibility _firstButtonVisible;
		public Visibility FirstButtonVisible
		{
			get { return _firstButtonVisible; }
			set
			{
				_firstButtonVisible = value;
				OnPropertyChanged("FirstButtonVisible");
			}
		}

		Visibility _secondButtonVisible;
		public Visibility SecondButtonVisible
		{
			get { return _secondButtonVisible; }
			set
			{
				_secondButtonVisible = value;
				OnPropertyChanged("SecondButtonVisible");
			}
		}

		Visibility _thirdButtonVisible;
		public Visibility ThirdButtonVisible
		{
			get { return _thirdButtonVisible; }
			set
			{
				_thirdButtonVisible = value;
				OnPropertyChanged("ThirdButtonVisible");
			}
		}

		private string _message;
		public string Message
		{
			get { return _message; }
			set
			{
				_message = value;
				OnPropertyChanged("Message");
			}
		}

		private string _firstButtonText;
		public string FirstButtonText
		{
			get { return _firstButtonText; }
			set
			{
				_firstButtonText = value;
				OnPropertyChanged("FirstButtonText");
			}
		}

		private string _secondButtonText;
		public string SecondButtonText
		{
			get { return _secondButtonText; }
			set
			{
				_secondButtonText = value;
				OnPropertyChanged("SecondButtonText");
			}
		}

		private string _thirdButtonText;
		public string ThirdButtonText
		{
			get { return _thirdButtonText; }
			set
			{
				_thirdButtonText = value;
				OnPropertyChanged("ThirdButtonText");
			}
		}

		/// <summary>
		/// Index of the last pressed button. It stays 0 when no button was pressed, which is the
		/// same value the first button gives.
		/// </summary>
		private int _buttonPressed;
		public Int32 ButtonPressed
		{
			get { return _buttonPressed; }
		}
    /// <summary>
    /// Callback overload: each click goes to buttonClickedAction, and the window stays open until
    /// the caller invokes closeAction.
    /// </summary>
    public static void ShowMessageDialog(Window window, string message,
      string firstButton, string secondButton, string thirdButton, EMessageBoxType messageType, Action<int> buttonClickedAction,
      out Action closeAction, bool modal = false)
		{
			var viewModel = new MessageBoxWithButtonsViewModel
			{
				FirstButtonVisible = firstButton.IsEmpty() ? Visibility.Collapsed : Visibility.Visible,
				SecondButtonVisible = secondButton.IsEmpty() ? Visibility.Collapsed : Visibility.Visible,
				ThirdButtonVisible = thirdButton.IsEmpty() ? Visibility.Collapsed : Visibility.Visible,
				FirstButtonText = firstButton,
				SecondButtonText = secondButton,
				ThirdButtonText = thirdButton,
				Message = message,
				MessageType = messageType
			};

			// The owner is re-enabled only inside closeAction, so callers must invoke it when they
			// are done with the dialog.
			window.IsEnabled = false;

			Action buttonClicked = null;
			// With no callback, clicks still set ButtonPressed but nothing else happens, and only
			// closeAction closes the window.
			if (buttonClickedAction != null)
			{
				// Reads ButtonPressed at click time, so a click on the second button passes 1.
				buttonClicked = () => { buttonClickedAction(viewModel.ButtonPressed); };
				viewModel.ButtonClicked += buttonClicked;
			}

			var msgBox = new MessageBoxWithButtons{ Owner = window, DataContext = viewModel };

			// Unhooks the callback first so a late click after closing does not reach the caller,
			// then re-enables the owner. It is assigned before the dialog shows, so a button
			// handler can call it while a modal ShowDialog blocks.
			closeAction = () =>
			{
				if (buttonClicked != null)
					viewModel.ButtonClicked -= buttonClicked;
				window.IsEnabled = true;
				msgBox.Close();
			};
			// When modal is true, ShowDialog blocks here until the window closes, so closeAction
			// has to be called from inside the callback.
			if (modal)
				msgBox.ShowDialog();
			else
				msgBox.Show();
		}

		/// <summary>
		/// Blocking overload: shows the window modally, closes it on the first button click and
		/// returns that button's index.
		/// </summary>
		public static int ShowMessageDialog(Window window, string message, string firstButton, string secondButton, string thirdButton, EMessageBoxType messageType)
		{
			var viewModel = new MessageBoxWithButtonsViewModel();
			// Text is assigned only to visible buttons, so a collapsed button keeps its text
			// unset.
			if (firstButton.IsEmpty())
				viewModel.FirstButtonVisible = Visibility.Collapsed;
			else
			{
				viewModel.FirstButtonVisible = Visibility.Visible;
				viewModel.FirstButtonText = firstButton;
			}
			if (secondButton.IsEmpty())
				viewModel.SecondButtonVisible = Visibility.Collapsed;
			else
			{
				viewModel.SecondButtonVisible = Visibility.Visible;
				viewModel.SecondButtonText = secondButton;
			}
			if (thirdButton.IsEmpty())
				viewModel.ThirdButtonVisible = Visibility.Collapsed;
			else
			{
				viewModel.ThirdButtonVisible = Visibility.Visible;
				viewModel.ThirdButtonText = thirdButton;
			}
			viewModel.Message = message;
			viewModel.MessageType = messageType;

			var msgBox = new MessageBoxWithButtons { Owner = window };
			// Declared before it is assigned so the lambda can refer to itself when it
			// unsubscribes.
			Action pressed = null;
			pressed = () =>
			{
				// Unsubscribing first makes the handler run only once, so a second click before
				// the window goes away no longer calls Close.
				viewModel.ButtonClicked -= pressed;
				msgBox.Close();
			};
			viewModel.ButtonClicked += pressed;

			msgBox.DataContext = viewModel;
			msgBox.ShowDialog();
			// If the window is closed without any button being pressed, this returns 0, the same
			// as the first button.
			return viewModel.ButtonPressed;
		}

		/// <summary>
		/// Write-only. Setting it recomputes all four icon flags and notifies each one, because
		/// their private setters raise nothing. For example, Warning makes only WarningVisible
		/// true, and a value matching none of the four leaves all of them false.
		/// </summary>
		protected EMessageBoxType MessageType
		{
			set
			{
				WarningVisible = value == EMessageBoxType.Warning;
				ErrorVisible = value == EMessageBoxType.Error;
				InformationVisible = value == EMessageBoxType.Information;
				QuestionVisible = value == EMessageBoxType.Question;

				OnPropertyChanged("WarningVisible");
				OnPropertyChanged("ErrorVisible");
				OnPropertyChanged("InformationVisible");
				OnPropertyChanged("QuestionVisible");
			}
		}
	}
}
