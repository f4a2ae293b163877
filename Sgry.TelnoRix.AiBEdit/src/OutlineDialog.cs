/*
 * A resizable list dialog: the caller passes the lines and the one to select, shows the dialog,
 * and reads SelectedIndex after OK. Double-clicking an item presses OK. The anchors keep the list
 * filling the window and the buttons at the lower right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Lists the definitions of a file ("line: definition") for the user to choose one.
	/// </summary>
	internal class OutlineDialog : AiBDialogBase
	{
		ListBox		_ListBox;
		Button		_OkButton;
		Button		_CancelButton;
		ListBoxBrailler	_ListBoxBrailler = new ListBoxBrailler();
		ControlBrailler	_ControlBrailler = new ControlBrailler();

		/// <summary>
		/// Makes the dialog listing the items, with one of them selected.
		/// </summary>
		public OutlineDialog( string[] items, int selectedIndex )
		{
			InitializeComponent();
			AppLogic.Localizer.Localize( this );
			Font = SystemInformation.MenuFont;

			// Items are added only after InitializeComponent has created the list; the selected
			// index must be -1 or within the items, or the ListBox throws.
			_ListBox.Items.AddRange( items );
			_ListBox.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Gets the index of the chosen item.
		/// </summary>
		public int SelectedIndex
		{
			get{ return _ListBox.SelectedIndex; }
		}

		#region Accessibility
		protected override void InstallBraillers()
		{
			_ListBoxBrailler.Init();
			_ControlBrailler.Init();
			_ListBoxBrailler.Add( _ListBox );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		protected override void UninstallBraillers()
		{
			_ListBoxBrailler.Dispose();
			_ControlBrailler.Dispose();
		}
		#endregion

		#region Init
		private void InitializeComponent()
		{
			this._ListBox = new ListBox();
			this._OkButton = new Button();
			this._CancelButton = new Button();
			this.SuspendLayout();
			//
			// _ListBox
			//
			this._ListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this._ListBox.IntegralHeight = false;
			this._ListBox.Location = new Point( 12, 12 );
			this._ListBox.Name = "_ListBox";
			this._ListBox.Size = new Size( 400, 240 );
			this._ListBox.TabIndex = 0;
			this._ListBox.DoubleClick += delegate { _OkButton.PerformClick(); };
			//
			// _OkButton
			//
			this._OkButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this._OkButton.DialogResult = DialogResult.OK;
			this._OkButton.Location = new Point( 228, 262 );
			this._OkButton.Name = "_OkButton";
			this._OkButton.Size = new Size( 84, 24 );
			this._OkButton.TabIndex = 1;
			this._OkButton.Text = "OK";
			//
			// _CancelButton
			//
			this._CancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Location = new Point( 328, 262 );
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new Size( 84, 24 );
			this._CancelButton.TabIndex = 2;
			this._CancelButton.Text = "Cancel";
			//
			// OutlineDialog
			//
			this.AcceptButton = this._OkButton;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new Size( 424, 298 );
			this.Controls.Add( this._ListBox );
			this.Controls.Add( this._OkButton );
			this.Controls.Add( this._CancelButton );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OutlineDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Outline";
			this.ResumeLayout( false );
		}
		#endregion
	}
}
