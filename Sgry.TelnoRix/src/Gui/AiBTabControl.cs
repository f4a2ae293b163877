/*
 * Draws a strip of tabs docked at the top of its parent, one per item, and turns mouse releases
 * over a tab into TabClicked events. Tab positions are never stored: each paint and each click
 * measures the items' text again, so drawing and hit testing always agree after items change. The
 * selected index is kept apart from the items and is fixed up on removal; Add, Remove and Select
 * each invalidate the control so it repaints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Sgry.TelnoRix.Gui
{
	/// <summary>
	/// A row of tabs, one for each item, each showing the item's ToString(); a click on a tab
	/// raises TabClicked with the mouse button, the tab's index and its item.
	/// </summary>
	public class AiBTabControl<T> : Control
	{
		public delegate void TabClickedEventHandler( MouseButtons button, int index, object tag );

		#region Fields
		const int Padding_ = 8;
		List<T> _Items = new List<T>();
		int _SelectedIndex = -1;
		#endregion

		public event TabClickedEventHandler TabClicked;

		public AiBTabControl()
		{
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
					| ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true );
			Dock = DockStyle.Top;
			// Tall enough for one line of text plus padding.
			Height = Font.Height + Padding_;
		}

		#region Items
		public void Add( T item )
		{
			_Items.Add( item );
			Invalidate();
		}

		public void Remove( T item )
		{
			int index = _Items.IndexOf( item );
			if( index < 0 )
				return;
			_Items.RemoveAt( index );
			// Keeps the same item selected when an earlier one goes (A,B,C with C selected, remove
			// A: 2 becomes 1). When the selected last item goes, the new last one is selected
			// instead (remove C: 2 becomes 1, B).
			if( index < _SelectedIndex || _Items.Count <= _SelectedIndex )
				_SelectedIndex--;
			Invalidate();
		}

		/// <summary>
		/// Shows the item's tab as the selected one.
		/// </summary>
		public void Select( T item )
		{
			_SelectedIndex = _Items.IndexOf( item );
			Invalidate();
		}
		#endregion

		#region Drawing and mouse
		/// <summary>
		/// Sums the measured widths of all earlier tabs to find this one's left edge, so the cost
		/// grows with the index. A negative index skips the loop and gives Rectangle.Empty.
		/// </summary>
		Rectangle GetTabBounds( Graphics g, int index )
		{
			int left = 0;
			for( int i = 0; i <= index; i++ )
			{
				int width = TextRenderer.MeasureText( g, _Items[i].ToString(), Font ).Width + 2*Padding_;
				if( i == index )
					return new Rectangle( left, 0, width, Height - 1 );
				left += width;
			}
			return Rectangle.Empty;
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			e.Graphics.Clear( SystemColors.Control );
			for( int i = 0; i < _Items.Count; i++ )
			{
				Rectangle rect = GetTabBounds( e.Graphics, i );
				if( i == _SelectedIndex )
					e.Graphics.FillRectangle( SystemBrushes.Window, rect );
				e.Graphics.DrawRectangle( SystemPens.ControlDark, rect );
				TextRenderer.DrawText( e.Graphics, _Items[i].ToString(), Font, rect, ForeColor,
									   TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter );
			}
			base.OnPaint( e );
		}

		/// <summary>
		/// The first tab containing the point raises the event; a release past the last tab does
		/// nothing. A click does not change the selection; handlers call Select for that.
		/// </summary>
		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			using( Graphics g = CreateGraphics() )
			{
				for( int i = 0; i < _Items.Count; i++ )
				{
					if( GetTabBounds(g, i).Contains(e.Location) )
					{
						if( TabClicked != null )
							TabClicked( e.Button, i, _Items[i] );
						return;
					}
				}
			}
		}
		#endregion
	}
}
