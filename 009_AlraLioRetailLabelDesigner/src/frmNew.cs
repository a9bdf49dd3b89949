/*
 * Provides a modal dialog, reached through INewTemplateView, for choosing a label size and an
 * orientation for a new template. Control events (list selection, either orientation radio button,
 * Create, Cancel) are passed on through SendEvent to listeners registered with the Subscribe
 * methods. The listeners read the state back with GetSelectedLabel and GetOrientation and push
 * data in with FillSizeList, the size setters and SetAcceptEnabled. Listeners should subscribe and
 * fill the list before StartDialog, which blocks until the form closes.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using AlraLio.Retail.UI.XP;
using Orientation=Dymo.Orientation;

namespace AlraLio.Retail.LabelDesigner {
	public class frmNew : EventSendingForm, INewTemplateView
	{

		/// <summary>
		/// Kept so that StartDialog can show the form modally over this window.
		/// </summary>
		private readonly IWin32Window _owner;

		private XpGroupBox _xpGroupBox1;
		private XpRadioButton _rbLandscape;
		private SkinnedButton _btnCreate;
		private SkinnedButton _btnCancel;
		private XpRadioButton _rbPortrait;
		private ListBox _labelList;
		private Label _sizeLabelMetric;
		private Label _sizeLabelEnglish;
		private XpGroupBox _xpGroupBox2;

		public frmNew(IWin32Window owner)
		{
			_owner = owner;
			InitializeComponent();
		}

		#region Dispose
		private System.ComponentModel.Container _components = null;
		protected override void Dispose( bool disposing )
		{
			if(disposing && (_components != null))
			{
				_components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(frmNew));
			_xpGroupBox1 = new XpGroupBox();
			_rbPortrait = new XpRadioButton();
			_rbLandscape = new XpRadioButton();
			_btnCreate = new SkinnedButton();
			_btnCancel = new SkinnedButton();
			_labelList = new ListBox();
			_sizeLabelEnglish = new Label();
			_sizeLabelMetric = new Label();
			_xpGroupBox2 = new XpGroupBox();
			_xpGroupBox1.SuspendLayout();
			_xpGroupBox2.SuspendLayout();
			SuspendLayout();
			// 
			// _xpGroupBox1
			// 
			_xpGroupBox1.AccessibleDescription = resources.GetString("_xpGroupBox1.AccessibleDescription");
			_xpGroupBox1.AccessibleName = resources.GetString("_xpGroupBox1.AccessibleName");
			_xpGroupBox1.Anchor = (AnchorStyles)resources.GetObject("_xpGroupBox1.Anchor");
			_xpGroupBox1.BackgroundImage = (Image)resources.GetObject("_xpGroupBox1.BackgroundImage");
			_xpGroupBox1.BorderWidth = 1;
			_xpGroupBox1.Controls.Add(_rbPortrait);
			_xpGroupBox1.Controls.Add(_rbLandscape);
			_xpGroupBox1.Dock = (DockStyle)resources.GetObject("_xpGroupBox1.Dock");
			_xpGroupBox1.Enabled = (bool)resources.GetObject("_xpGroupBox1.Enabled");
			_xpGroupBox1.Font = (Font)resources.GetObject("_xpGroupBox1.Font");
			_xpGroupBox1.ImeMode = (ImeMode)resources.GetObject("_xpGroupBox1.ImeMode");
			_xpGroupBox1.IndicatorArrowSize = 20;
			_xpGroupBox1.IndicatorArrowVisible = false;
			_xpGroupBox1.IndicatorOffset = 5;
			_xpGroupBox1.Location = (Point)resources.GetObject("_xpGroupBox1.Location");
			_xpGroupBox1.Name = "_xpGroupBox1";
			_xpGroupBox1.RightToLeft = (RightToLeft)resources.GetObject("_xpGroupBox1.RightToLeft");
			_xpGroupBox1.Size = (Size)resources.GetObject("_xpGroupBox1.Size");
			_xpGroupBox1.TabIndex = (int)resources.GetObject("_xpGroupBox1.TabIndex");
			_xpGroupBox1.TabStop = false;
			_xpGroupBox1.Text = resources.GetString("_xpGroupBox1.Text");
			_xpGroupBox1.Visible = (bool)resources.GetObject("_xpGroupBox1.Visible");
			// 
			// _rbPortrait
			// 
			_rbPortrait.AccessibleDescription = resources.GetString("_rbPortrait.AccessibleDescription");
			_rbPortrait.AccessibleName = resources.GetString("_rbPortrait.AccessibleName");
			_rbPortrait.Anchor = (AnchorStyles)resources.GetObject("_rbPortrait.Anchor");
			_rbPortrait.Appearance = (Appearance)resources.GetObject("_rbPortrait.Appearance");
			_rbPortrait.BackColor = Color.Transparent;
			_rbPortrait.BackgroundImage = (Image)resources.GetObject("_rbPortrait.BackgroundImage");
			_rbPortrait.CheckAlign = (ContentAlignment)resources.GetObject("_rbPortrait.CheckAlign");
			_rbPortrait.Dock = (DockStyle)resources.GetObject("_rbPortrait.Dock");
			_rbPortrait.Enabled = (bool)resources.GetObject("_rbPortrait.Enabled");
			_rbPortrait.FlatStyle = (FlatStyle)resources.GetObject("_rbPortrait.FlatStyle");
			_rbPortrait.Font = (Font)resources.GetObject("_rbPortrait.Font");
			_rbPortrait.Image = (Image)resources.GetObject("_rbPortrait.Image");
			_rbPortrait.ImageAlign = (ContentAlignment)resources.GetObject("_rbPortrait.ImageAlign");
			_rbPortrait.ImageIndex = (int)resources.GetObject("_rbPortrait.ImageIndex");
			_rbPortrait.ImeMode = (ImeMode)resources.GetObject("_rbPortrait.ImeMode");
			_rbPortrait.Location = (Point)resources.GetObject("_rbPortrait.Location");
			_rbPortrait.Name = "_rbPortrait";
			_rbPortrait.RightToLeft = (RightToLeft)resources.GetObject("_rbPortrait.RightToLeft");
			_rbPortrait.Size = (Size)resources.GetObject("_rbPortrait.Size");
			_rbPortrait.TabIndex = (int)resources.GetObject("_rbPortrait.TabIndex");
			_rbPortrait.Text = resources.GetString("_rbPortrait.Text");
			_rbPortrait.TextAlign = (ContentAlignment)resources.GetObject("_rbPortrait.TextAlign");
			_rbPortrait.Visible = (bool)resources.GetObject("_rbPortrait.Visible");
			_rbPortrait.CheckedChanged += new EventHandler(CheckChanged);
			// 
			// _rbLandscape
			// 
			_rbLandscape.AccessibleDescription = resources.GetString("_rbLandscape.AccessibleDescription");
			_rbLandscape.AccessibleName = resources.GetString("_rbLandscape.AccessibleName");
			_rbLandscape.Anchor = (AnchorStyles)resources.GetObject("_rbLandscape.Anchor");
			_rbLandscape.Appearance = (Appearance)resources.GetObject("_rbLandscape.Appearance");
			_rbLandscape.BackColor = Color.Transparent;
			_rbLandscape.BackgroundImage = (Image)resources.GetObject("_rbLandscape.BackgroundImage");
			_rbLandscape.CheckAlign = (ContentAlignment)resources.GetObject("_rbLandscape.CheckAlign");
			_rbLandscape.Checked = true;
			_rbLandscape.Dock = (DockStyle)resources.GetObject("_rbLandscape.Dock");
			_rbLandscape.Enabled = (bool)resources.GetObject("_rbLandscape.Enabled");
			_rbLandscape.FlatStyle = (FlatStyle)resources.GetObject("_rbLandscape.FlatStyle");
			_rbLandscape.Font = (Font)resources.GetObject("_rbLandscape.Font");
			_rbLandscape.Image = (Image)resources.GetObject("_rbLandscape.Image");
			_rbLandscape.ImageAlign = (ContentAlignment)resources.GetObject("_rbLandscape.ImageAlign");
			_rbLandscape.ImageIndex = (int)resources.GetObject("_rbLandscape.ImageIndex");
			_rbLandscape.ImeMode = (ImeMode)resources.GetObject("_rbLandscape.ImeMode");
			_rbLandscape.Location = (Point)resources.GetObject("_rbLandscape.Location");
			_rbLandscape.Name = "_rbLandscape";
			_rbLandscape.RightToLeft = (RightToLeft)resources.GetObject("_rbLandscape.RightToLeft");
			_rbLandscape.Size = (Size)resources.GetObject("_rbLandscape.Size");
			_rbLandscape.TabIndex = (int)resources.GetObject("_rbLandscape.TabIndex");
			_rbLandscape.TabStop = true;
			_rbLandscape.Text = resources.GetString("_rbLandscape.Text");
			_rbLandscape.TextAlign = (ContentAlignment)resources.GetObject("_rbLandscape.TextAlign");
			_rbLandscape.Visible = (bool)resources.GetObject("_rbLandscape.Visible");
			_rbLandscape.CheckedChanged += new EventHandler(CheckChanged);
			// 
			// _btnCreate
			// 
			_btnCreate.AccessibleDescription = resources.GetString("_btnCreate.AccessibleDescription");
			_btnCreate.AccessibleName = resources.GetString("_btnCreate.AccessibleName");
			_btnCreate.Anchor = (AnchorStyles)resources.GetObject("_btnCreate.Anchor");
			_btnCreate.BackgroundImage = (Image)resources.GetObject("_btnCreate.BackgroundImage");
			_btnCreate.DefaultImage = (Image)resources.GetObject("_btnCreate.DefaultImage");
			_btnCreate.DialogResult = DialogResult.Cancel;
			_btnCreate.DisabledImage = (Image)resources.GetObject("_btnCreate.DisabledImage");
			_btnCreate.Dock = (DockStyle)resources.GetObject("_btnCreate.Dock");
			_btnCreate.Enabled = (bool)resources.GetObject("_btnCreate.Enabled");
			_btnCreate.FlatStyle = (FlatStyle)resources.GetObject("_btnCreate.FlatStyle");
			_btnCreate.Font = (Font)resources.GetObject("_btnCreate.Font");
			_btnCreate.HoverImage = (Image)resources.GetObject("_btnCreate.HoverImage");
			_btnCreate.Image = (Image)resources.GetObject("_btnCreate.Image");
			_btnCreate.ImageAlign = (ContentAlignment)resources.GetObject("_btnCreate.ImageAlign");
			_btnCreate.ImageIndex = (int)resources.GetObject("_btnCreate.ImageIndex");
			_btnCreate.ImeMode = (ImeMode)resources.GetObject("_btnCreate.ImeMode");
			_btnCreate.Location = (Point)resources.GetObject("_btnCreate.Location");
			_btnCreate.Name = "_btnCreate";
			_btnCreate.NormalImage = (Image)resources.GetObject("_btnCreate.NormalImage");
			_btnCreate.PressedImage = (Image)resources.GetObject("_btnCreate.PressedImage");
			_btnCreate.RightToLeft = (RightToLeft)resources.GetObject("_btnCreate.RightToLeft");
			_btnCreate.Size = (Size)resources.GetObject("_btnCreate.Size");
			_btnCreate.SizeMode = SkinSizeMode.Stretch;
			_btnCreate.TabIndex = (int)resources.GetObject("_btnCreate.TabIndex");
			_btnCreate.Text = resources.GetString("_btnCreate.Text");
			_btnCreate.TextAlign = (ContentAlignment)resources.GetObject("_btnCreate.TextAlign");
			_btnCreate.Visible = (bool)resources.GetObject("_btnCreate.Visible");
			_btnCreate.Click += new EventHandler(OnCreateButtonClicked);
			// 
			// _btnCancel
			// 
			_btnCancel.AccessibleDescription = resources.GetString("_btnCancel.AccessibleDescription");
			_btnCancel.AccessibleName = resources.GetString("_btnCancel.AccessibleName");
			_btnCancel.Anchor = (AnchorStyles)resources.GetObject("_btnCancel.Anchor");
			_btnCancel.BackgroundImage = (Image)resources.GetObject("_btnCancel.BackgroundImage");
			_btnCancel.DefaultImage = (Image)resources.GetObject("_btnCancel.DefaultImage");
			_btnCancel.DialogResult = DialogResult.Cancel;
			_btnCancel.DisabledImage = (Image)resources.GetObject("_btnCancel.DisabledImage");
			_btnCancel.Dock = (DockStyle)resources.GetObject("_btnCancel.Dock");
			_btnCancel.Enabled = (bool)resources.GetObject("_btnCancel.Enabled");
			_btnCancel.FlatStyle = (FlatStyle)resources.GetObject("_btnCancel.FlatStyle");
			_btnCancel.Font = (Font)resources.GetObject("_btnCancel.Font");
			_btnCancel.HoverImage = (Image)resources.GetObject("_btnCancel.HoverImage");
			_btnCancel.Image = (Image)resources.GetObject("_btnCancel.Image");
			_btnCancel.ImageAlign = (ContentAlignment)resources.GetObject("_btnCancel.ImageAlign");
			_btnCancel.ImageIndex = (int)resources.GetObject("_btnCancel.ImageIndex");
			_btnCancel.ImeMode = (ImeMode)resources.GetObject("_btnCancel.ImeMode");
			_btnCancel.Location = (Point)resources.GetObject("_btnCancel.Location");
			_btnCancel.Name = "_btnCancel";
			_btnCancel.NormalImage = (Image)resources.GetObject("_btnCancel.NormalImage");
			_btnCancel.PressedImage = (Image)resources.GetObject("_btnCancel.PressedImage");
			_btnCancel.RightToLeft = (RightToLeft)resources.GetObject("_btnCancel.RightToLeft");
			_btnCancel.Size = (Size)resources.GetObject("_btnCancel.Size");
			_btnCancel.SizeMode = SkinSizeMode.Stretch;
			_btnCancel.TabIndex = (int)resources.GetObject("_btnCancel.TabIndex");
			_btnCancel.Text = resources.GetString("_btnCancel.Text");
			_btnCancel.TextAlign = (ContentAlignment)resources.GetObject("_btnCancel.TextAlign");
			_btnCancel.Visible = (bool)resources.GetObject("_btnCancel.Visible");
			_btnCancel.Click += new EventHandler(OnCancelButtonClicked);
			// 
			// _labelList
			// 
			_labelList.AccessibleDescription = resources.GetString("_labelList.AccessibleDescription");
			_labelList.AccessibleName = resources.GetString("_labelList.AccessibleName");
			_labelList.Anchor = (AnchorStyles)resources.GetObject("_labelList.Anchor");
			_labelList.BackgroundImage = (Image)resources.GetObject("_labelList.BackgroundImage");
			_labelList.ColumnWidth = (int)resources.GetObject("_labelList.ColumnWidth");
			_labelList.Dock = (DockStyle)resources.GetObject("_labelList.Dock");
			_labelList.Enabled = (bool)resources.GetObject("_labelList.Enabled");
			_labelList.Font = (Font)resources.GetObject("_labelList.Font");
			_labelList.HorizontalExtent = (int)resources.GetObject("_labelList.HorizontalExtent");
			_labelList.HorizontalScrollbar = (bool)resources.GetObject("_labelList.HorizontalScrollbar");
			_labelList.ImeMode = (ImeMode)resources.GetObject("_labelList.ImeMode");
			_labelList.IntegralHeight = (bool)resources.GetObject("_labelList.IntegralHeight");
			_labelList.ItemHeight = (int)resources.GetObject("_labelList.ItemHeight");
			_labelList.Location = (Point)resources.GetObject("_labelList.Location");
			_labelList.Name = "_labelList";
			_labelList.RightToLeft = (RightToLeft)resources.GetObject("_labelList.RightToLeft");
			_labelList.ScrollAlwaysVisible = (bool)resources.GetObject("_labelList.ScrollAlwaysVisible");
			_labelList.Size = (Size)resources.GetObject("_labelList.Size");
			_labelList.TabIndex = (int)resources.GetObject("_labelList.TabIndex");
			_labelList.Visible = (bool)resources.GetObject("_labelList.Visible");
			_labelList.SelectedIndexChanged += new EventHandler(OnLabelListSelectedIndexChanged);
			// 
			// _sizeLabelEnglish
			// 
			_sizeLabelEnglish.AccessibleDescription = resources.GetString("_sizeLabelEnglish.AccessibleDescription");
			_sizeLabelEnglish.AccessibleName = resources.GetString("_sizeLabelEnglish.AccessibleName");
			_sizeLabelEnglish.Anchor = (AnchorStyles)resources.GetObject("_sizeLabelEnglish.Anchor");
			_sizeLabelEnglish.AutoSize = (bool)resources.GetObject("_sizeLabelEnglish.AutoSize");
			_sizeLabelEnglish.BackColor = Color.Transparent;
			_sizeLabelEnglish.Dock = (DockStyle)resources.GetObject("_sizeLabelEnglish.Dock");
			_sizeLabelEnglish.Enabled = (bool)resources.GetObject("_sizeLabelEnglish.Enabled");
			_sizeLabelEnglish.Font = (Font)resources.GetObject("_sizeLabelEnglish.Font");
			_sizeLabelEnglish.Image = (Image)resources.GetObject("_sizeLabelEnglish.Image");
			_sizeLabelEnglish.ImageAlign = (ContentAlignment)resources.GetObject("_sizeLabelEnglish.ImageAlign");
			_sizeLabelEnglish.ImageIndex = (int)resources.GetObject("_sizeLabelEnglish.ImageIndex");
			_sizeLabelEnglish.ImeMode = (ImeMode)resources.GetObject("_sizeLabelEnglish.ImeMode");
			_sizeLabelEnglish.Location = (Point)resources.GetObject("_sizeLabelEnglish.Location");
			_sizeLabelEnglish.Name = "_sizeLabelEnglish";
			_sizeLabelEnglish.RightToLeft = (RightToLeft)resources.GetObject("_sizeLabelEnglish.RightToLeft");
			_sizeLabelEnglish.Size = (Size)resources.GetObject("_sizeLabelEnglish.Size");
			_sizeLabelEnglish.TabIndex = (int)resources.GetObject("_sizeLabelEnglish.TabIndex");
			_sizeLabelEnglish.Text = resources.GetString("_sizeLabelEnglish.Text");
			_sizeLabelEnglish.TextAlign = (ContentAlignment)resources.GetObject("_sizeLabelEnglish.TextAlign");
			_sizeLabelEnglish.Visible = (bool)resources.GetObject("_sizeLabelEnglish.Visible");
			// 
			// _sizeLabelMetric
			// 
			_sizeLabelMetric.AccessibleDescription = resources.GetString("_sizeLabelMetric.AccessibleDescription");
			_sizeLabelMetric.AccessibleName = resources.GetString("_sizeLabelMetric.AccessibleName");
			_sizeLabelMetric.Anchor = (AnchorStyles)resources.GetObject("_sizeLabelMetric.Anchor");
			_sizeLabelMetric.AutoSize = (bool)resources.GetObject("_sizeLabelMetric.AutoSize");
			_sizeLabelMetric.BackColor = Color.Transparent;
			_sizeLabelMetric.Dock = (DockStyle)resources.GetObject("_sizeLabelMetric.Dock");
			_sizeLabelMetric.Enabled = (bool)resources.GetObject("_sizeLabelMetric.Enabled");
			_sizeLabelMetric.Font = (Font)resources.GetObject("_sizeLabelMetric.Font");
			_sizeLabelMetric.Image = (Image)resources.GetObject("_sizeLabelMetric.Image");
			_sizeLabelMetric.ImageAlign = (ContentAlignment)resources.GetObject("_sizeLabelMetric.ImageAlign");
			_sizeLabelMetric.ImageIndex = (int)resources.GetObject("_sizeLabelMetric.ImageIndex");
			_sizeLabelMetric.ImeMode = (ImeMode)resources.GetObject("_sizeLabelMetric.ImeMode");
			_sizeLabelMetric.Location = (Point)resources.GetObject("_sizeLabelMetric.Location");
			_sizeLabelMetric.Name = "_sizeLabelMetric";
			_sizeLabelMetric.RightToLeft = (RightToLeft)resources.GetObject("_sizeLabelMetric.RightToLeft");
			_sizeLabelMetric.Size = (Size)resources.GetObject("_sizeLabelMetric.Size");
			_sizeLabelMetric.TabIndex = (int)resources.GetObject("_sizeLabelMetric.TabIndex");
			_sizeLabelMetric.Text = resources.GetString("_sizeLabelMetric.Text");
			_sizeLabelMetric.TextAlign = (ContentAlignment)resources.GetObject("_sizeLabelMetric.TextAlign");
			_sizeLabelMetric.Visible = (bool)resources.GetObject("_sizeLabelMetric.Visible");
			// 
			// _xpGroupBox2
			// 
			_xpGroupBox2.AccessibleDescription = resources.GetString("_xpGroupBox2.AccessibleDescription");
			_xpGroupBox2.AccessibleName = resources.GetString("_xpGroupBox2.AccessibleName");
			_xpGroupBox2.Anchor = (AnchorStyles)resources.GetObject("_xpGroupBox2.Anchor");
			_xpGroupBox2.BackgroundImage = (Image)resources.GetObject("_xpGroupBox2.BackgroundImage");
			_xpGroupBox2.BorderWidth = 1;
			_xpGroupBox2.Controls.Add(_sizeLabelMetric);
			_xpGroupBox2.Controls.Add(_sizeLabelEnglish);
			_xpGroupBox2.Dock = (DockStyle)resources.GetObject("_xpGroupBox2.Dock");
			_xpGroupBox2.Enabled = (bool)resources.GetObject("_xpGroupBox2.Enabled");
			_xpGroupBox2.Font = (Font)resources.GetObject("_xpGroupBox2.Font");
			_xpGroupBox2.ImeMode = (ImeMode)resources.GetObject("_xpGroupBox2.ImeMode");
			_xpGroupBox2.IndicatorArrowSize = 20;
			_xpGroupBox2.IndicatorArrowVisible = false;
			_xpGroupBox2.IndicatorOffset = 5;
			_xpGroupBox2.Location = (Point)resources.GetObject("_xpGroupBox2.Location");
			_xpGroupBox2.Name = "_xpGroupBox2";
			_xpGroupBox2.RightToLeft = (RightToLeft)resources.GetObject("_xpGroupBox2.RightToLeft");
			_xpGroupBox2.Size = (Size)resources.GetObject("_xpGroupBox2.Size");
			_xpGroupBox2.TabIndex = (int)resources.GetObject("_xpGroupBox2.TabIndex");
			_xpGroupBox2.TabStop = false;
			_xpGroupBox2.Text = resources.GetString("_xpGroupBox2.Text");
			_xpGroupBox2.Visible = (bool)resources.GetObject("_xpGroupBox2.Visible");
			// 
			// frmNew
			// 
			AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			AccessibleName = resources.GetString("$this.AccessibleName");
			AutoScale = false;
			AutoScaleBaseSize = (Size)resources.GetObject("$this.AutoScaleBaseSize");
			AutoScroll = (bool)resources.GetObject("$this.AutoScroll");
			AutoScrollMargin = (Size)resources.GetObject("$this.AutoScrollMargin");
			AutoScrollMinSize = (Size)resources.GetObject("$this.AutoScrollMinSize");
			BackColor = Color.FromArgb(241, 239, 235);
			BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
			ClientSize = (Size)resources.GetObject("$this.ClientSize");
			Controls.Add(_xpGroupBox2);
			Controls.Add(_labelList);
			Controls.Add(_btnCancel);
			Controls.Add(_btnCreate);
			Controls.Add(_xpGroupBox1);
			Enabled = (bool)resources.GetObject("$this.Enabled");
			Font = (Font)resources.GetObject("$this.Font");
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Icon = (Icon)resources.GetObject("$this.Icon");
			ImeMode = (ImeMode)resources.GetObject("$this.ImeMode");
			Location = (Point)resources.GetObject("$this.Location");
			MaximizeBox = false;
			MaximumSize = (Size)resources.GetObject("$this.MaximumSize");
			MinimizeBox = false;
			MinimumSize = (Size)resources.GetObject("$this.MinimumSize");
			Name = "frmNew";
			RightToLeft = (RightToLeft)resources.GetObject("$this.RightToLeft");
			StartPosition = (FormStartPosition)resources.GetObject("$this.StartPosition");
			Text = resources.GetString("$this.Text");
			_xpGroupBox1.ResumeLayout(false);
			_xpGroupBox2.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion

		#region Events

		#region SubscribeSelectedIndexChanged
		/****
		 * The following command allows other classes and objects to
		 * respond to the SelectedIndexChanged
		 * event that I have raised in this object
		 ***/
		EventDelegate _selectedIndexChangedEvent;
		/// <summary>
		/// Listeners are chained, so a listener subscribed twice is called twice on each selection
		/// change.
		/// </summary>
		public void SubscribeSelectedIndexChanged(EventDelegate listener) {	 
			_selectedIndexChangedEvent += listener;
		}

		private void OnLabelListSelectedIndexChanged( object sender, EventArgs e) {
			SendEvent(_selectedIndexChangedEvent);
		}
		#endregion	  

		#region SubscribeOrientationChanged
		/****
		 * The following command allows other classes and objects to
		 * respond to the OrientationChanged
		 * event that I have raised in this object
		 ***/
		EventDelegate _orientationChangedEvent;
		public void SubscribeOrientationChanged(EventDelegate listener) {	 
			_orientationChangedEvent += listener;  
		}

		/// <summary>
		/// Both radio buttons use this handler, and it does not pass on which one changed, so
		/// listeners must call GetOrientation.
		/// </summary>
		private void CheckChanged( object sender, EventArgs e) {
			SendEvent( _orientationChangedEvent );
		}
		#endregion

		#region SubscribeAccept
		/****
		 * The following command allows other classes and objects to
		 * respond to the button click
		 * event that I have raised in this object
		 ***/
		EventDelegate _acceptEvent;
		public void SubscribeAccept(EventDelegate listener) {	 
			_acceptEvent += listener;  
		}

		private void OnCreateButtonClicked( object sender, EventArgs e) {
			SendEvent( _acceptEvent );
		}
		#endregion

		#region SubscribeCancel
		/****
		 * The following command allows other classes and objects to
		 * respond to the button click
		 * event that I have raised in this object
		 ***/
		EventDelegate _cancelEvent;
		public void SubscribeCancel(EventDelegate listener) {	 
			_cancelEvent += listener;  
		}

		public void OnCancelButtonClicked( object sender, EventArgs e) {
			SendEvent( _cancelEvent );
		}
		#endregion

		#endregion

		#region Window _controls

		public void StartDialog() {
			// Resets the orientation to landscape on every opening; if the value changes, the
			// orientation event may reach listeners before the form appears.
			_rbLandscape.Checked = true; 
			_rbPortrait.Checked = false;
			ShowDialog(_owner);
		}

		public string GetSelectedLabel() {
			// Returns null when nothing is selected, as after FillSizeList gets an empty array, or
			// when the item is not a string.
			return  _labelList.SelectedItem as string;
		}
	
		public void FillSizeList(string[] list) {
			_labelList.Items.Clear();
			_labelList.Items.AddRange(list);
			// Selecting the first item raises SelectedIndexChanged, so listeners get a selection
			// event without any user action.
			if(list.Length>0)
				_labelList.SelectedIndex = 0;
		}

		public void SetCurrentEnglishSize(string size) {
			_sizeLabelEnglish.Text = size;
		}

		public void SetCurrentMetricSize(string size) {
			_sizeLabelMetric.Text = size;
		}

		public Orientation GetOrientation() {
			// Any state other than landscape checked is reported as portrait.
			return _rbLandscape.Checked ? Orientation.Landscape : Orientation.Portrait;
		}

		public void SetAcceptEnabled(bool enabled) {
			_btnCreate.Enabled=enabled;
		}

		/// <summary>
		/// Explicit implementation, so code holding only the interface can close the form.
		/// </summary>
		void INewTemplateView.Close() {
			Close();
		}
		#endregion
	}
}
