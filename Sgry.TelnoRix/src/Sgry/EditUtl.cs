using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace Sgry
{
	/// <summary>
	///  Win32 APIصȂUtilget/setBñɒڂ邽߂ɐ݌vz肳Ă܂B
	/// </summary>
	public class EditUtl
	{
		protected const int EM_GETSEL = 0xB0;
		protected const int EM_SETSEL = 0xB1;
		protected const int EM_SCROLLCARET = 0xB7;
		protected const int EM_GETLINECOUNT = 0xBA;
		protected const int EM_LINEINDEX = 0xBB;
		protected const int EM_LINELENGTH = 0xC1;
		protected const int EM_REPLACESEL = 0xC2;
		protected const int EM_GETLINE = 0xC4;
		protected const int EM_LINEFROMCHAR = 0xC9;
		protected const int EM_GETFIRSTVISIBLELINE = 0xCE;
		protected const int EM_SETREADONLY = 0xCF;
		protected const int EM_SETWORDBREAKPROC = 0xD0;
		protected const int EM_GETWORDBREAKPROC = 0xD1;
		protected const int EM_POSFROMCHAR = 0xD6;
		protected const int EM_CHARFROMPOS = 0xD7;
		protected const int WM_USER = 1024;
		// NOTE that followings are supported only by RichTextBox
		protected const int EM_GETTEXTRANGE = WM_USER + 75;
		protected const int EM_FINDWORDBREAK = WM_USER + 76;
		protected const int EM_SETUNDOLIMIT = WM_USER + 82;
		protected const int EM_SETTEXTMODE = WM_USER + 89;
		protected const int EM_GETTEXTMODE = WM_USER + 90;
		protected const int EM_GETTEXTEX = WM_USER + 94;
		protected const int EM_GETTEXTLENGTHEX = WM_USER + 95;
		protected const int EM_SETTEXTEX = WM_USER + 97;

		/// <summary>
		/// Index that selects the window style word in GetWindowLongW and SetWindowLongW.
		/// </summary>
		internal const int GWL_STYLE = -16;
		internal const int ES_READONLY = 0x800;
		internal const int ES_MULTILINE = 0x0004;
		internal const int WS_VSCROLL = 0x00200000;
		internal const int ES_WANTRETURN = 0x1000;

		/// <summary>
		/// Fields stay in Win32 POINT order because the struct's address goes straight to
		/// GetCaretPos.
		/// </summary>
		protected struct POINT {
			public int x;
			public int y;
		}
		/// <summary>
		/// Fields stay in Win32 RECT order because the struct's address goes straight to
		/// GetClientRect.
		/// </summary>
		protected struct RECT {
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[DllImport( "user32", EntryPoint = "GetParent" )]
		protected static extern IntPtr GetParent( IntPtr window );

		[DllImport( "user32", EntryPoint = "GetClientRect" )]
		protected static extern unsafe int GetClientRect( IntPtr window, RECT* rect );

		[DllImport( "user32", EntryPoint = "GetCaretPos" )]
		static unsafe extern int GetCaretPos( POINT* outPos );

		[DllImport( "user32", EntryPoint = "SetCaretPos" )]
		static extern int SetCaretPos_( int x, int y );

		[DllImport( "user32", EntryPoint = "SendMessageW" )]
		protected static extern IntPtr SendMessage(
			IntPtr hWnd, 
			int msg,
			IntPtr wparam,
			IntPtr lparam
		);

		/// <summary>
		/// Pointer overload for passing pinned buffers and out locals as wParam or lParam.
		/// </summary>
		[DllImport( "user32", EntryPoint = "SendMessageW" )]
		protected unsafe static extern IntPtr SendMessage(
			IntPtr hWnd,
			int msg,
			void* wparam,
			void* lparam
		);

		[DllImport( "user32", EntryPoint = "GetWindowLongW" )]
		static extern IntPtr GetWindowLongW( IntPtr hWnd, int index );

		[DllImport( "user32", EntryPoint = "SetWindowLongW" )]
		static extern IntPtr SetWindowLongW( IntPtr hWnd, int index, IntPtr /*int32*/ newLong );


		#region Utility functions

		/// <summary>
		/// YҠi(Xv[蕪u)Ă镶̗ĂԍԐ߂܂B
		/// </summary>
		/// <param name="hWnd">E̓n</param>
		/// <returns>čŌ̍sԍ</returns>
		public virtual unsafe int GetLastVisibleLine( IntPtr hWnd )
		{
			RECT rect;
			GetClientRect( hWnd, &rect ); // client coordinates, as EM_CHARFROMPOS takes

			// Ăʒu google: "Qq^Oȋ@\̎ random style"
			int lastLineHead = GetCharIndexFromPosition( hWnd, new Point( 0, rect.bottom-1 ) );
			return GetLineIndexFromCharIndex( hWnd, lastLineHead );
		}

		/// <summary>
		/// LbgUΎ̈ʒ邽߂֗̕֐B
		/// </summary>
		/// <param name="hWnd">E̓n</param>
		/// <param name="index">jʒuix=0j</param>
		public virtual void SetCaretIndex( IntPtr hWnd, int index )
		{
			// Equal start and end collapse any selection, leaving only the caret at index.
			SetSelection( hWnd, index, index );	// ӎ悭\͊W
		}

		/// <summary>
		/// LbgUw̍sɈړ点܂B
		/// </summary>
		/// <param name="hWnd">E̓n</param>
		/// <param name="line">ړɂs(߂Ԉ)</param>
		/// <param name="column">ړɂ(߂Ԉ)</param>
		public virtual void SetCaretIndex( IntPtr hWnd, int line, int column )
		{
			int charIndex = GetCharIndexFromLineColumnIndex( hWnd, line, column );
			SetCaretIndex( hWnd, charIndex );
		}

		/// <summary>
		///  LbgI߂܂B
		/// </summary>
		/// <param name="textBox"> NX՗I</param>
		/// <returns>LbgĂ镶̗ԍi͍ԁj</returns>
		public virtual int GetCaretIndex( TextBox textBox )
		{
			// The caret pixel position is mapped back to a character, so this relies on the caret
			// belonging to this text box.
			Point caretPos = GetCaretPos();
			return GetCharIndexFromPosition( textBox.Handle, caretPos );
		}

		/// <summary>
		///  LbgI߂܂B
		/// </summary>
		/// <param name="textBox"> NX՗I</param>
		/// <param name="lineIndex">sԍ͊i[i͍ԁj</param>
		/// <param name="columnIndex">ԍ͊i[i͍ԁj</param>
		public virtual void GetCaretIndex( TextBox textBox, out int lineIndex, out int columnIndex )
		{
			int charIndex = this.GetCaretIndex( textBox );
			GetLineColumnIndexFromCharIndex( textBox.Handle, charIndex, out lineIndex, out columnIndex );
		}

		/// <summary>
		/// w̕ԍɂsԍƗԍߋ߂܂B
		/// sԍCɑ΂ԍ͑΂̂܂܁B
		/// </summary>
		/// <param name="hWnd">E[̓n</param>
		/// <param name="charIndex">sԍƍsԍɒl镶ԍ</param>
		/// <param name="lineIndex">KsԍolԂŕԂBj</param>
		/// <param name="columnIndex">KsԍolԂŕԂBj</param>
		public virtual void GetLineColumnIndexFromCharIndex( IntPtr hWnd, int charIndex, out int lineIndex, out int columnIndex )
		{
			lineIndex = GetLineIndexFromCharIndex( hWnd, charIndex );
			int lineHead = GetLineHeadIndex( hWnd, lineIndex );
			// Column is the distance from the line head. Character 13 on a line starting at 10
			// gives column 3.
			columnIndex = charIndex - lineHead;
		}

		/// <summary>
		///  w̍sԍƗԍɒl镶Ԑ߂܂B
		/// </summary>
		/// <param name="hWnd">E[̓n</param>
		/// <param name="lineIndex">sԍ</param>
		/// <param name="columnIndex">ԍ</param>
		/// <returns>s and ԂɑΉŏ̕ԍ</returns>
		public virtual int GetCharIndexFromLineColumnIndex( IntPtr hWnd, int lineIndex, int columnIndex )
		{
			//  s v[
			if( this.GetLineCount( hWnd ) <= lineIndex )
			{
				// A line number beyond the end is pulled back to the last line instead of failing.
				lineIndex = this.GetLineCount( hWnd ) - 1;
			}

			int charIndex;
			int lineHead = this.GetLineHeadIndex( hWnd, lineIndex );
			int nextLineHead = this.GetLineHeadIndex( hWnd, lineIndex + 1 );
			// EM_LINEINDEX returns -1 past the last line. Length + 1 lets the clamp below land on
			// the end of the text. For "ab\r\ncd" (length 6), line 1 with column 10 gives 4 + 10 =
			// 14, clamped to 6.
			if( nextLineHead == -1 )
			{
				nextLineHead = GetTextLength( hWnd ) + 1;
			}

			// A zero or negative column gives the line head.
			if( 0 < columnIndex )
			{
				// Ԃ璷߂Ȃ悤ɕ՗
				charIndex = lineHead + columnIndex;
				// The result is kept below the next line's head and at most at the line's end, so a
				// long column never spills into the following line nor into a "\r\n".
				if( nextLineHead <= charIndex )
				{
					charIndex = Math.Min( nextLineHead - 1, lineHead + GetLineLength( hWnd, lineIndex ) );
				}
			}
			else
			{
				charIndex = lineHead;
			}

			return charIndex;
		}

		/// <summary>
		///  RichTextBox ́w݈ʒuĎwIւ̑IĂԂǂԂ܂B
		/// </summary>
		/// <param name="textBox">⍇NX</param>
		/// <returns>IԕÃJn_ɂ@EAɐiłɂ</returns>
		public virtual bool IsSelectingToEnd( TextBox textBox )
		{
			int selectionHead;
			int selectionEnd;
			GetSelection( textBox.Handle, out selectionHead, out selectionEnd );

			int selectionAnchor = GetSelectionAnchor( textBox );
			// Also true when nothing is selected, since the anchor then equals the start.
			return (selectionAnchor <= selectionHead);
		}

		/// <summary>
		///  RichTextBox ́w݂ܔĂԍ̕߂܂B
		/// </summary>
		/// <param name="textBox">⍇NX</param>
		/// <returns>IԕÂƂȂԍÃLbgʒűt[EAɐiłIԕÃLbgʒułȂꍇɂ͂̂܂Ԃ܂)</returns>
		public virtual int GetSelectionAnchor( TextBox textBox )
		{
			int selectionHead;
			int selectionEnd;
			GetSelection( textBox.Handle, out selectionHead, out selectionEnd );

			int selectionAnchor;
			if( selectionHead == selectionEnd )
			{	// IĂȂꍇ
				selectionAnchor = selectionHead;
			}
			else if( selectionHead == GetCaretIndex(textBox) )
			{	// [ɑIĂꍇ
				selectionAnchor = selectionEnd;
			}
			else
			{	// IGꍇ
				selectionAnchor = selectionHead;
			}
			return selectionAnchor;
		}

		#endregion

		#region Setter/Getter functions for Win32 EDIT control

		/// <summary>
		/// RichTextBox ̑Sʂ̒Elɂ܂܂镶̗ʂԂ܂B
		/// </summary>
		/// <param name="hWnd">E̓n</param>
		/// <returns>
		/// ві̋ǂݎɂāA߂lɑSʂ̒̓_AŏIEǂē邽߁A
		/// gpɒӂĂB
		/// </returns>
		public virtual int GetTextLength( IntPtr hWnd )
		{
			// The length is returned in characters, since the W entry point is used.
			return SendMessage( hWnd, 0x000E, // WM_GETTEXTLENGTH
				IntPtr.Zero, IntPtr.Zero
			).ToInt32();
		}

		/// <summary>
		///  IĂ镶uցwt֕̕uB
		///  ́AEhFɂԑSlCU[ɈˑA𓖂̂郁KŎB
		///   Windows̓WԂɂĂ͂܂צꏊł
		///  IHɎ\lܖ܂B̂ŁAĂႨƂǂݑĂB
		///  BUG :-  tۑł́AEhFɂĕlet͂Ƀ[`щsĂꍇɂ́A
		///  ܂Ȃ魘悤ɂȂ俁B
		///  ؂邭ȗĂƑIȕ@ŎK B
		/// </summary>
		public virtual unsafe void Replace( IntPtr hWnd, string text )
		{
			fixed( char* textPtr = text )	// a string's characters end with a null, as the message needs
			{	// replace and leave modified flag
				// A wParam of 1 asks the control to make the replacement undoable.
				SendMessage( hWnd, EM_REPLACESEL, (void*)1, textPtr );
			}
		}

		/// <summary>
		///  L[̑IʒuāAL[ɌԂ܂Ŏ㉺X^bNBׂɁB
		/// </summary>
		/// <param name="hWnd">E̓n</param>
		public virtual void ScrollToCaret( IntPtr hWnd )
		{
			SendMessage( hWnd, EM_SCROLLCARET, IntPtr.Zero, IntPtr.Zero );
		}

		/// <summary>
		/// ݕŕ\ĂÍs߂܂ACX̌Ă܂B
		/// </summary>
		public virtual int GetFirstVisibleLine( IntPtr hWnd )
		{
			return SendMessage( hWnd, EM_GETFIRSTVISIBLELINE,
				IntPtr.Zero, IntPtr.Zero
			).ToInt32();
		}

		/// <summary>
		///  TextBox čʂ̕sԂ܂
		/// </summary>
		/// <param name="hWnd">TextBox NX</param>
		/// <param name="lineIndex">ԍ</param>
		/// <returns>ꂽs</returns>
		public virtual unsafe string GetLine( IntPtr hWnd, int lineIndex )
		{
			string line;
			int strLength = this.GetLineLength( hWnd, lineIndex );
			char[] buffer = new char[strLength + 1];
			fixed( char* pBuffer = buffer )
			{
				// ̐擪ɁA]MƂĕKvȕmۂ
				buffer[0] = (char)strLength;
				// The line number travels in wParam as a pointer-sized integer.
				SendMessage( hWnd, EM_GETLINE, (void*)lineIndex, pBuffer );
				line = new string( pBuffer );
			}

			return line;
		}

		/// <summary>
		/// ĂshԂ܂B
		/// VXςȂOɂȂ܂B
		/// ܂܂OɍsȂ݂............BBBBBB
		/// </summary>
		public virtual int GetLineCount( IntPtr hWnd )
		{
			return SendMessage( hWnd, EM_GETLINECOUNT,
				IntPtr.Zero, IntPtr.Zero
			).ToInt32();
		}

		/// <summary>
		/// w̐erH
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <param name="charIndex">߂łEWj</param>
		public virtual int GetLineIndexFromCharIndex( IntPtr hWnd, int charIndex )
		{
			return SendMessage( hWnd, EM_LINEFROMCHAR,
				new IntPtr( charIndex ), IntPtr.Zero
			).ToInt32();
		}

		/// <summary>
		/// IɊ܂镶̗ĂԍԂz(b^)ł܂
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <param name="start">i[itј̏΂Ăȃ[WjIɑΉ镶ԍ̊JnLʒubԍi߂ʒuB</param>
		/// <param name="end">i[itј̏΂Ăȃ[WjIɑΉ镶ԍ̏Lʒub̎ɂ邩萔ł</param>
		public virtual unsafe void GetSelection( IntPtr hWnd, out int start, out int end )
		{
			fixed( int* pStart = &start )
			fixed( int* pEnd = &end )
			{
				// EM_GETSEL writes both ends through these pointers. fixed keeps the out locals
				// pinned for the call.
				SendMessage( hWnd, EM_GETSEL, pStart, pEnd );
			}
		}

		/// <summary>
		/// Iw镶͈(selection)锼(span)ݒ肵܂B
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="anchor">: -1 ͑LbgɐݒӖ܂</param>
		/// <param name="caretIndex">: -1 ͍ŏIIw艺sʒuƂȂӖ܂The end of the text</param>
		public virtual void SetSelection( IntPtr hWnd, int anchor, int caretIndex )
		{
			SendMessage( hWnd, EM_SETSEL,
				new IntPtr( anchor ), new IntPtr( caretIndex )
			);
		}

		/// <summary>
		/// w̍sӂ̕ԍԂB
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="lineIndex">ԍwB=0ԍ</param>
		/// <returns>w̍sӂ̕ԍԂB</returns>
		public virtual int GetLineHeadIndex( IntPtr hWnd, int lineIndex )
		{
			return SendMessage( hWnd, EM_LINEINDEX,
				new IntPtr( lineIndex ), IntPtr.Zero
			).ToInt32();
		}

		/// <summary>
		/// ͂ł镶̍swԐ́B
		/// </summary>
		public virtual int GetCaretLineHeadIndex( IntPtr hWnd )
		{
			// A line index of -1 makes EM_LINEINDEX use the line holding the caret.
			return SendMessage( hWnd, EM_LINEINDEX,
				new IntPtr( -1 ), IntPtr.Zero
			).ToInt32();
		}

		/// <summary>
		/// w̕ĉgł镶mɂ邩B
		/// </summary>
		/// <param name="hWnd">E̓nh</param>
		/// <param name="charIndex">łwEȕɒʒuĂ镶Ȃ錸߂Ă</param>
		/// <example>
		/// "ABCDEF" ̂悤esHlgأڸ𑀍삵儱݈ʒucϐ_j
		///	]tvltôؤ߉sꍇ
		///  5 ؽ ABCDE^F
		///  6 ؽ ABCDEF^
		///  7 ؽ ABCDEF
		///  GetLineLength( hWnd, 3 ) Ηl 60x6_Ԃ傢
		///  GetLineLength( hWnd, 5 ) Ηl 60x6_Ԃ傢
		///  GetLineLength( hWnd, 6 ) Ηl 70x6_4,5,6_Ԃ傢
		/// </example>
		public virtual int GetLineLengthFromCharIndex( IntPtr hWnd, int charIndex )
		{
			// The returned length counts the characters of the line containing charIndex, without
			// its line break.
			int lineLength = SendMessage( hWnd, EM_LINELENGTH,
				new IntPtr( charIndex ), IntPtr.Zero
			).ToInt32();
			return lineLength;
		}

		/// <summary>
		/// w̕ɒlW߂uԂ܂
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="lineIndex">ԍ wB=0 ͍sԍ</param>
		/// <returns>w̍sɊ܂܂镶iijłߕ̓dB</returns>
		public virtual int GetLineLength( IntPtr hWnd, int lineIndex )
		{
			// EM_LINELENGTH takes a character index, not a line number, so the line is turned into
			// its head index first.
			return GetLineLengthFromCharIndex( hWnd, GetLineHeadIndex( hWnd, lineIndex ) );
		}

		/// <summary>
		/// w l̕vZB
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <param name="position">Ẅαʒu</param>
		/// <returns>[पw镶</returns>
		public virtual int GetCharIndexFromPosition( IntPtr hWnd, Point position )
		{
			// Each coordinate is cut to 16 bits and packed with x in the low word and y in the
			// high word, so (3, 2) becomes 0x00020003.
			ushort xPos = (ushort)position.X;
			ushort yPos = (ushort)position.Y;
			IntPtr resWpos = SendMessage( hWnd, EM_CHARFROMPOS,
				IntPtr.Zero, new IntPtr( xPos | yPos << 16 )
			);
			// The character index is read from the low word of the reply, and the high word is
			// dropped.
			return resWpos.ToInt32() & 0xffff;	// mNOsB
		}

		/// <summary>
		/// ͏I_itɂyʒutTC悭Ǝvvܖ悭vȂB
		/// ꉞɗԂ܂ł謖Ab
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="charIndex">Ẅαʒu</param>
		/// <returns>[पw镶̎̕ɊJnʒup</returns>
		public virtual Point GetPositionFromCharIndex( IntPtr hWnd, int charIndex )
		{
			int resWpos = SendMessage( hWnd, EM_POSFROMCHAR,
				new IntPtr( charIndex ), IntPtr.Zero
			).ToInt32();
			// The reply carries x in the low word and y in the high word, each a signed 16-bit
			// value (negative above or left of the view, -1 for both past the end).
			return new Point( (short)resWpos, (short)(resWpos >> 16) );
		}

		#endregion

		#region getter/setter EDIT ̊ẽR

		/// <summary>
		/// w E wǂݎp݂̂̏Ԃ𓾂܂B 
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <returns>ǂݎp݂̂Ԃłꍇ true Ԃ܂</returns>
		public virtual bool IsReadonly( IntPtr hWnd )
		{
			int style = (int)GetWindowLongW( hWnd, GWL_STYLE );
			return ( (style & ES_READONLY) != 0 );
		}

		/// <summary>
		/// w ̓ǂݎp[hɐݒ肷܂B I
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <param name="readOnly">ǂݎp[hɂꍇ truȅꍇ false</param>
		public virtual void SetReadonly( IntPtr hWnd, bool readOnly )
		{
			// Read-only is set through EM_SETREADONLY, while IsReadonly reads the ES_READONLY
			// style bit back.
			if( readOnly )
			{
				SendMessage( hWnd, EM_SETREADONLY,
					new IntPtr( 1 ), IntPtr.Zero
				);
			}
			else
			{
				SendMessage( hWnd, EM_SETREADONLY,
					new IntPtr( 0 ), IntPtr.Zero
				);
			}
		}

		/// <summary>
		///  E RichTextBox ɑ镶͕PsԁiTextBox ݎɂgȂ
		/// s͑ECbhEŊJ邩\ł j 
		/// </summary>
		/// <param name="hWnd"> μ߈H</param>
		/// <returns>¢Ȃ true Ԃ܂sȂ̂ł false Ԃ܂</returns>
		public virtual bool IsMultiline( IntPtr hWnd )
		{
			int style = (int)GetWindowLongW( hWnd, GWL_STYLE );
			return ( (style & ES_MULTILINE) != 0 );
		}

		/// <summary>
		/// wĎw ͕̕ԒPsԁiTextBox ݎɂgȂ
		/// s͑ECbhEŊJ邩\ł j
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <param name="isMultiline">ꍇ true ̏ꍇ false</param>
		public virtual void SetMultiline( IntPtr hWnd, bool isMultiline )
		{
			// Style edits read the current style word and change single bits, so unrelated styles
			// are kept.
			int style = (int)GetWindowLongW( hWnd, GWL_STYLE );
			if( isMultiline )
			{
				// Turning multi-line on also adds a vertical scroll bar. Turning it off clears
				// only ES_MULTILINE and leaves WS_VSCROLL as it was.
				style |= ES_MULTILINE | WS_VSCROLL;
			}
			else
			{
				style &= ~(ES_MULTILINE);
			}
			SetWindowLong( hWnd, GWL_STYLE, style );
		}

		/// <summary>
		/// w EC Return L[IĂꍇ
		///  TextBox Œev邩ǂԂ܂B
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <returns>List8 l</returns>
		public virtual bool AcceptsReturn( IntPtr hWnd )
		{
			int style = (int)GetWindowLongW( hWnd, GWL_STYLE );
			return ( (style & ES_WANTRETURN) != 0 );
		}

		/// <summary>
		/// w EC Return L[IIĂꍇ
		///  TextBox Œˑċ͋͋wv邩ǂw肵܂B
		/// </summary>
		/// <param name="hWnd"> μ߈</param>
		/// <param name="acceptsReturn">l</param>
		public virtual void SetAcceptsReturn( IntPtr hWnd, bool acceptsReturn )
		{
			int style = (int)GetWindowLongW( hWnd, GWL_STYLE );
			if( acceptsReturn )
			{
				style |= ES_WANTRETURN;
			}
			else
			{
				style &= ~(ES_WANTRETURN);
			}
			SetWindowLong( hWnd, GWL_STYLE, style );
		}

		#endregion

		#region Getter/Setter Win32 API caret functions

		/// <summary>
		/// BŁʒu߂܂B
		/// </summary>
		/// <returns>ΈʒuXeʂłW</returns>
		protected virtual unsafe Point GetCaretPos()
		{
			POINT pos = new POINT();
			GetCaretPos( &pos );
			return new Point( pos.x, pos.y );
		}

		/// <summary>
		/// Lߍ߂B
		/// </summary>
		/// <param name="x">BX</param>
		/// <param name="y">BY</param>
		/// <returns>̏ꍇ√</returns>
		public virtual bool SetCaretPos( int x, int y )
		{
			int res = SetCaretPos_( x, y );

			// SetCaretPos reports failure as zero and success as any other value.
			if( res == 0 )
			{ return false; }
			else
			{ return true; }
		}

		/// <summary>
		/// Lߍ߂B
		/// </summary>
		/// <param name="newPos">BʒuW</param>
		public virtual bool SetCaretPos( Point newPos )
		{
			int res = SetCaretPos_( newPos.X, newPos.Y );

			if( res == 0 )
			{ return false; }
			else
			{ return true; }
		}

		#region Setter/Getter Win32 API class/window functions

		static int SetWindowLong( IntPtr hWnd, int index, int /*int32*/newLong )
		{
			// SetWindowLongW works with pointer-sized values. This narrows the previous style to
			// int.
			return (int)SetWindowLongW( hWnd, index, new IntPtr( newLong ) );
		}

		#endregion

		#endregion
	}
}
