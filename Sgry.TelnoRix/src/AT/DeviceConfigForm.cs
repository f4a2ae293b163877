/*
 * Shows a DeviceConfig in a dialog. When OK passes validation, it replaces the held settings with
 * a new DeviceConfig built from the controls, and the object passed in is left as it was. The
 * constructor fills the port combo from the same _Ports list that OK later indexes, so combo
 * positions and port numbers stay parallel. InstallBraillers and UninstallBraillers are hooks of
 * the base dialog that register the braille helpers for the fields and buttons and dispose them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AT
{
	/// <summary>
	/// Edits a DeviceConfig: the braille display's device, port, port speed and cell count.
	/// </summary>
	public class DeviceConfigForm : AiBDialogBase
	{
		DeviceConfig _DeviceConfig;
		/// <summary>
		/// Port numbers in the same order as the port combo's items, so a selected index maps
		/// straight to a port.
		/// </summary>
		List<int> _Ports;
		Localizer _Localizer = new Localizer();
		ControlBrailler _ControlBrailler = new ControlBrailler();
		TextBoxBrailler _TextBoxBrailler = new TextBoxBrailler();
		ComboBoxBrailler _ComboBoxBrailler = new ComboBoxBrailler();

		private Label _DeviceLabel;
		private NumTextBox _DeviceEdit;
		private Label _PortLabel;
		private ComboBox _PortCombo;
		private Label _PortSpeedLabel;
		private ComboBox _PortSpeedCombo;
		private Label _CellCountLabel;
		private NumTextBox _CellCountEdit;
		private Button _OkButton;
		private Button _CancelButton;

		/// <summary>
		/// Creates a form showing the given settings; the object itself is not changed.
		/// </summary>
		public DeviceConfigForm( DeviceConfig config )
		{
			InitializeComponent();
			_Localizer.LoadResourceFile( "CommonUtl" );
			_Localizer.Localize( this );
			_DeviceConfig = config;

			_DeviceEdit.Text = config.Device.ID.ToString();

			// the available COM ports, the current port even if it is not available now, and USB
			_Ports = new List<int>( NbsEngine.GetAvailableComPorts() );
			// For example, with available ports 1 and 3 and a saved port of 5, the list becomes 1,
			// 3, 5 and the USB ID. The combo then shows COM1, COM3, COM5 and USB, and index 2 is
			// selected. The USB ID is skipped here because it is always appended last.
			if( _Ports.Contains(config.ComPort) == false && config.ComPort != NbsEngine.UsbPortID )
				_Ports.Add( config.ComPort );
			_Ports.Add( NbsEngine.UsbPortID );
			foreach( int port in _Ports )
			{
				_PortCombo.Items.Add( (port == NbsEngine.UsbPortID) ? "USB" : "COM" + port );
			}
			_PortCombo.SelectedIndex = _Ports.IndexOf( config.ComPort );

			// Adding an unlisted saved speed lets SelectedItem find it; the items are boxed ints,
			// so they match by value.
			if( _PortSpeedCombo.Items.Contains(config.PortSpeed) == false )
				_PortSpeedCombo.Items.Add( config.PortSpeed );
			_PortSpeedCombo.SelectedItem = config.PortSpeed;

			_CellCountEdit.Text = config.CellCount.ToString();
		}

		/// <summary>
		/// Gets the settings: the given ones, or after OK a new object of the edited ones.
		/// </summary>
		public DeviceConfig DeviceConfig
		{
			get{ return _DeviceConfig; }
		}

		void _OkButton_Click( object sender, EventArgs e )
		{
			// a number box out of its range keeps the form open
			if( ValidateChildren() == false )
				return;

			// A fresh object, so the caller's settings change only through the DeviceConfig
			// property after OK.
			DeviceConfig config = new DeviceConfig();
			config.Device = BrailleDevice.FromID( int.Parse(_DeviceEdit.Text) );
			config.ComPort = _Ports[_PortCombo.SelectedIndex];
			config.PortSpeed = (int)_PortSpeedCombo.SelectedItem;
			config.CellCount = int.Parse( _CellCountEdit.Text );
			_DeviceConfig = config;
			DialogResult = DialogResult.OK;
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ControlBrailler.Init();
			_TextBoxBrailler.Init();
			_ComboBoxBrailler.Init();

			_TextBoxBrailler.Add( _DeviceEdit );
			_ComboBoxBrailler.Add( _PortCombo );
			_ComboBoxBrailler.Add( _PortSpeedCombo );
			_TextBoxBrailler.Add( _CellCountEdit );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		protected override void UninstallBraillers()
		{
			_ControlBrailler.Dispose();
			_TextBoxBrailler.Dispose();
			_ComboBoxBrailler.Dispose();
		}
		#endregion

		#region Designer
		private void InitializeComponent()
		{
			this._DeviceLabel = new Label();
			this._DeviceEdit = new NumTextBox( 0, 0, int.MaxValue );
			this._PortLabel = new Label();
			this._PortCombo = new ComboBox();
			this._PortSpeedLabel = new Label();
			this._PortSpeedCombo = new ComboBox();
			this._CellCountLabel = new Label();
			this._CellCountEdit = new NumTextBox( 1, 32, 64 );
			this._OkButton = new Button();
			this._CancelButton = new Button();
			this.SuspendLayout();
			//
			// _DeviceLabel
			//
			this._DeviceLabel.Location = new Point( 12, 15 );
			this._DeviceLabel.Name = "_DeviceLabel";
			this._DeviceLabel.Size = new Size( 150, 19 );
			this._DeviceLabel.TabIndex = 0;
			this._DeviceLabel.Text = "&Device ID (0: none)";
			//
			// _DeviceEdit
			//
			this._DeviceEdit.Location = new Point( 168, 12 );
			this._DeviceEdit.Name = "_DeviceEdit";
			this._DeviceEdit.Size = new Size( 140, 19 );
			this._DeviceEdit.TabIndex = 1;
			//
			// _PortLabel
			//
			this._PortLabel.Location = new Point( 12, 41 );
			this._PortLabel.Name = "_PortLabel";
			this._PortLabel.Size = new Size( 150, 19 );
			this._PortLabel.TabIndex = 2;
			this._PortLabel.Text = "&Port";
			//
			// _PortCombo
			//
			this._PortCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._PortCombo.Location = new Point( 168, 38 );
			this._PortCombo.Name = "_PortCombo";
			this._PortCombo.Size = new Size( 140, 20 );
			this._PortCombo.TabIndex = 3;
			//
			// _PortSpeedLabel
			//
			this._PortSpeedLabel.Location = new Point( 12, 67 );
			this._PortSpeedLabel.Name = "_PortSpeedLabel";
			this._PortSpeedLabel.Size = new Size( 150, 19 );
			this._PortSpeedLabel.TabIndex = 4;
			this._PortSpeedLabel.Text = "Port &speed";
			//
			// _PortSpeedCombo
			//
			this._PortSpeedCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._PortSpeedCombo.Items.AddRange( new object[] {
				2400, 4800, 9600, 19200, 38400, 57600, 115200 } );
			this._PortSpeedCombo.Location = new Point( 168, 64 );
			this._PortSpeedCombo.Name = "_PortSpeedCombo";
			this._PortSpeedCombo.Size = new Size( 140, 20 );
			this._PortSpeedCombo.TabIndex = 5;
			//
			// _CellCountLabel
			//
			this._CellCountLabel.Location = new Point( 12, 93 );
			this._CellCountLabel.Name = "_CellCountLabel";
			this._CellCountLabel.Size = new Size( 150, 19 );
			this._CellCountLabel.TabIndex = 6;
			this._CellCountLabel.Text = "&Cell count";
			//
			// _CellCountEdit
			//
			this._CellCountEdit.Location = new Point( 168, 90 );
			this._CellCountEdit.Name = "_CellCountEdit";
			this._CellCountEdit.Size = new Size( 140, 19 );
			this._CellCountEdit.TabIndex = 7;
			//
			// _OkButton
			//
			this._OkButton.Location = new Point( 134, 124 );
			this._OkButton.Name = "_OkButton";
			this._OkButton.Size = new Size( 84, 24 );
			this._OkButton.TabIndex = 8;
			this._OkButton.Text = "OK";
			this._OkButton.Click += new EventHandler( this._OkButton_Click );
			//
			// _CancelButton
			//
			this._CancelButton.CausesValidation = false;
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Location = new Point( 224, 124 );
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new Size( 84, 24 );
			this._CancelButton.TabIndex = 9;
			this._CancelButton.Text = "Cancel";
			//
			// DeviceConfigForm
			//
			this.AcceptButton = this._OkButton;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new Size( 320, 160 );
			this.Controls.Add( this._DeviceLabel );
			this.Controls.Add( this._DeviceEdit );
			this.Controls.Add( this._PortLabel );
			this.Controls.Add( this._PortCombo );
			this.Controls.Add( this._PortSpeedLabel );
			this.Controls.Add( this._PortSpeedCombo );
			this.Controls.Add( this._CellCountLabel );
			this.Controls.Add( this._CellCountEdit );
			this.Controls.Add( this._OkButton );
			this.Controls.Add( this._CancelButton );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DeviceConfigForm";
			this.ShowInTaskbar = false;
			this.Text = "Braille device settings";
			this.ResumeLayout( false );
		}
		#endregion
	}
}
