/*
 * Lets the user pick an open document from a list box, with the active document selected first.
 * OK, Enter or a double-click closes the dialog with OK, and the caller then reads
 * SelectedDocument. The braillers are installed and removed through the AiBDialogBase overrides.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sgry.TelnoRix.AT;
using Sgry.TelnoRix.Gui;

namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// Lists the open documents, the active one chosen first, to choose one to activate.
	/// </summary>
	class DocumentListDialog : AiBDialogBase
	{
		ListBox _DocumentList = new ListBox();
		Button _OkButton = new Button();
		Button _CancelButton = new Button();
		ListBoxBrailler _ListBoxBrailler = new ListBoxBrailler();
		ControlBrailler _ControlBrailler = new ControlBrailler();

		public DocumentListDialog( List<Document> documents, Document activeDocument )
		{
			_DocumentList.SetBounds( 8, 8, 304, 200 );
			_DocumentList.IntegralHeight = false;
			// The list box shows each Document through ToString, so modified documents end in "*".
			_DocumentList.Items.AddRange( documents.ToArray() );
			_DocumentList.SelectedItem = activeDocument;
			// Setting DialogResult closes the modal dialog, as OK does.
			_DocumentList.DoubleClick += delegate{ DialogResult = DialogResult.OK; };
			_OkButton.SetBounds( 144, 216, 80, 24 );
			_OkButton.Text = "OK";
			_OkButton.DialogResult = DialogResult.OK;
			_CancelButton.SetBounds( 232, 216, 80, 24 );
			_CancelButton.Text = "Cancel";
			_CancelButton.DialogResult = DialogResult.Cancel;
			Controls.AddRange( new Control[]{ _DocumentList, _OkButton, _CancelButton } );
			AcceptButton = _OkButton;
			CancelButton = _CancelButton;
			ClientSize = new Size( 320, 248 );
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "DocumentListDialog";
			Text = "Documents";
			AppLogic.Localizer.Localize( this );
		}

		/// <summary>
		/// Gets the document chosen.
		/// </summary>
		public Document SelectedDocument
		{
			// Returns null when no item is selected.
			get{ return (Document)_DocumentList.SelectedItem; }
		}

		/// <summary>
		/// Each brailler is initialized before controls are added to it. The same instances are
		/// disposed in UninstallBraillers.
		/// </summary>
		protected override void InstallBraillers()
		{
			_ListBoxBrailler.Init();
			_ControlBrailler.Init();
			_ListBoxBrailler.Add( _DocumentList );
			_ControlBrailler.Add( _OkButton );
			_ControlBrailler.Add( _CancelButton );
		}

		protected override void UninstallBraillers()
		{
			_ListBoxBrailler.Dispose();
			_ControlBrailler.Dispose();
		}
	}
}
