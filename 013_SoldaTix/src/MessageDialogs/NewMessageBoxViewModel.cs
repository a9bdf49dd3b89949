/*
 * The view model behind NewMessageBox. Its constructor turns a title, message, details text,
 * button option and message type into bindable text, visibilities and icon flags. Each button
 * command writes its MessageBoxResult into the view's Result and closes the view, which is how
 * Show learns the answer. Most setters raise PropertyChanged only when the value actually changes,
 * and setting Title also updates TitleVisibility.
 */
using System.Windows.Input;
using System.Windows;
using SoldaTix.MVVM;
using SoldaTix.MessageBox;
using MessageBoxResult = SoldaTix.MessageBox.MessageBoxResult;

namespace SoldaTix.MessageDialogs
{
	public class NewMessageBoxViewModel : ViewModelBase
	{
		private Cursor _cursor;
		private Visibility _titleVisibility;
		private string _title;
		private string _message;
		private string _innerMessageDetails;
		private Visibility _yesNoVisibility;
		private Visibility _cancelVisibility;
		private Visibility _okVisibility;
		private Visibility _closeVisibility;
		/// <summary>
		/// The visibility fields start at the enum default, Visible, so SetButtonVisibility only
		/// has to collapse the buttons an option does not use.
		/// </summary>
		private Visibility _showDetails;

		public bool WarningVisible { get; private set; }
		public bool InformationVisible { get; private set; }
		public bool ErrorVisible { get; private set; }
		public bool QuestionVisible { get; private set; }

		public string Title
		{
			get { return _title; }
			set
			{
				if (_title != value)
				{
					_title = value;
					OnPropertyChanged("Title");

					// Hidden rather than Collapsed keeps the title's layout space even when there
					// is no title.
					TitleVisibility = string.IsNullOrEmpty(_title) ? Visibility.Hidden : Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Not set by the constructor, and unlike the other setters it notifies on every
		/// assignment, even when the value is unchanged.
		/// </summary>
		public Cursor CurrentCursor
		{
			get { return _cursor; }
			set
			{
				_cursor = value;
				OnPropertyChanged("CurrentCursor");
			}
		}

		public string Message
		{
			get { return _message; }
			set
			{
				if (_message != value)
				{
					_message = value;
					OnPropertyChanged("Message");
				}
			}
		}


		public string InnerMessageDetails
		{
			get { return _innerMessageDetails; }
			set
			{
				if (_innerMessageDetails != value)
				{
					_innerMessageDetails = value;
					OnPropertyChanged("InnerMessageDetails");
				}
			}
		}


		public Visibility YesNoVisibility
		{
			get { return _yesNoVisibility; }
			set
			{
				if (_yesNoVisibility != value)
				{
					_yesNoVisibility = value;
					OnPropertyChanged("YesNoVisibility");
				}
			}
		}

		public Visibility CancelVisibility
		{
			get { return _cancelVisibility; }
			set
			{
				if (_cancelVisibility != value)
				{
					_cancelVisibility = value;
					OnPropertyChanged("CancelVisibility");
				}
			}
		}

		public Visibility OkVisibility
		{
			get { return _okVisibility; }
			set
			{
				if (_okVisibility != value)
				{
					_okVisibility = value;
					OnPropertyChanged("OkVisibility");
				}
			}
		}

		public Visibility CloseVisibility
		{
			get { return _closeVisibility; }
			set
			{
				if (_closeVisibility != value)
				{
					_closeVisibility = value;
					OnPropertyChanged("CloseVisibility");
				}
			}
		}

		public Visibility ShowDetails
		{
			get { return _showDetails; }
			set
			{
				if (_showDetails != value)
				{
					_showDetails = value;
					OnPropertyChanged("ShowDetails");
				}
			}
		}

		private readonly NewMessageBox _view;
		public NewMessageBoxViewModel(NewMessageBox view, string title, string message, string innerMessage, MessageBoxButtons buttonOption, EMessageBoxType messageType)
		{
			Title = title;
			Message = message;
			// Must run before SetButtonVisibility, which reads InnerMessageDetails to decide
			// whether the details area is shown.
			InnerMessageDetails = innerMessage;
			SetButtonVisibility(buttonOption);
			InitializeDisplayedIcon(messageType);
			// The view is used only by the commands, which run after construction, so storing it
			// last is harmless.
			_view = view;
		}

		/// <summary>
		/// At most one flag becomes true. The notifications are raised by hand because these
		/// auto-properties raise none themselves.
		/// </summary>
		private void InitializeDisplayedIcon(EMessageBoxType messageType)
		{
			WarningVisible = messageType == EMessageBoxType.Warning;
			InformationVisible = messageType == EMessageBoxType.Information;
			ErrorVisible = messageType == EMessageBoxType.Error;
			QuestionVisible = messageType == EMessageBoxType.Question;

			OnPropertyChanged("WarningVisible");
			OnPropertyChanged("InformationVisible");
			OnPropertyChanged("ErrorVisible");
			OnPropertyChanged("QuestionVisible");
		}

		/// <summary>
		/// Collapses the buttons each option does not use. For example, YesNoCancel leaves Yes/No
		/// and Cancel visible and collapses Ok and Close.
		/// </summary>
		private void SetButtonVisibility(MessageBoxButtons buttonOption)
		{
			switch (buttonOption)
			{
				case MessageBoxButtons.YesNo:
					OkVisibility = CancelVisibility = CloseVisibility = Visibility.Collapsed;
					break;
				case MessageBoxButtons.YesNoCancel:
					OkVisibility = CloseVisibility = Visibility.Collapsed;
					break;
				case MessageBoxButtons.Ok:
					YesNoVisibility = CancelVisibility = CloseVisibility = Visibility.Collapsed;
					break;
				case MessageBoxButtons.OkClose:
					YesNoVisibility = CancelVisibility = Visibility.Collapsed;
					break;
				// Any other option, including values not named here, leaves only the Close button
				// visible.
				default:
					OkVisibility = CancelVisibility = YesNoVisibility = Visibility.Collapsed;
					break;
			}

			// Details are shown only when InnerMessageDetails has text. Null and an empty string
			// both collapse them.
			ShowDetails = string.IsNullOrEmpty(InnerMessageDetails) ? Visibility.Collapsed : Visibility.Visible;
		}

		public Visibility TitleVisibility
		{
			get { return _titleVisibility; }
			set
			{
				if (_titleVisibility != value)
				{
					_titleVisibility = value;
					OnPropertyChanged("TitleVisibility");
				}
			}
		}

		/// <summary>
		/// Each command is created once, on first read. Running it records the answer in the view's
		/// Result and closes the view, which lets the blocking ShowDialog in NewMessageBox.Show
		/// return.
		/// </summary>
		ICommand _yesCommand = null;
		public ICommand YesCommand
		{
			get
			{
				return _yesCommand ?? (_yesCommand = new DelegateCommand(() =>
				{
					_view.Result = MessageBoxResult.Yes;
					_view.Close();
				}));
			}
		}

		ICommand _noCommand = null;
		public ICommand NoCommand
		{
			get
			{
				return _noCommand ?? (_noCommand = new DelegateCommand(() =>
				{
					_view.Result = MessageBoxResult.No;
					_view.Close();
				}));
			}
		}

		ICommand _cancelCommand = null;
		public ICommand CancelCommand
		{
			get
			{
				return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
				{
					_view.Result = MessageBoxResult.Cancel;
					_view.Close();
				}));
			}
		}

		ICommand _closeCommand = null;
		public ICommand CloseCommand
		{
			get
			{
				return _closeCommand ?? (_closeCommand = new DelegateCommand(() =>
				{
					_view.Result = MessageBoxResult.Close;
					_view.Close();
				}));
			}
		}

		ICommand _okCommand = null;
		public ICommand OkCommand
		{
			get
			{
				return _okCommand ?? (_okCommand = new DelegateCommand(() =>
				{
					_view.Result = MessageBoxResult.Ok;
					_view.Close();
				}));
			}
		}
	}
}
