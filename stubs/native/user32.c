/*
 * Stand-in for the entry points of Windows' user32.dll that the suite calls through DllImport
 * (NbsEngine's message-sink window, Sgry.EditUtl, Sgry.Win32), so that the code runs here; it is
 * not Windows, and Mono's Windows Forms need none of it. Each answers as Windows does when nothing
 * happens: message result 0, no parent, no caret, no key down, no beep.
 *
 * Only window classes and windows are kept: RegisterClassW remembers a class name and its window
 * procedure (a name already registered is refused, as Windows does), UnregisterClassW forgets it
 * (refused while a window of the class is left), CreateWindowEx gives a distinct handle for a
 * registered class (0 for an unknown one) and DestroyWindow frees it. SendMessageW to
 * one of these windows calls its class's procedure at once and returns its result, as Windows does
 * for a window of the calling thread (this is how the driver stand-in, PinCtrl.c, sends the braille
 * display's keys); any other window answers 0.
 *
 * keybd_event, which the braillers call to replay a display key as a real key press, hands the key
 * to the program's X display (DISPLAY, opened at the first call) through the XTest extension, so
 * that the focused window gets it as from the keyboard, as it does from Windows' input queue. Only
 * the codes a replayed key can carry are mapped: the arrows, Home, End, PageUp, PageDown, Return,
 * BackSpace, Tab, Escape, Delete, space, digits and letters (typed in lower case); any other code,
 * or no display, does nothing.
 */
#include <stdint.h>
#include <string.h>
#define Window XWindow /* Xlib's window type, kept apart from this file's windows */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>
#undef Window
#include "utf16.h"

#define MAX_CLASSES 16

typedef intptr_t (*WNDPROC)( void* hWnd, int msg, intptr_t wParam, intptr_t lParam );

typedef struct
{
	unsigned int style;
	WNDPROC wndProc;
	int classExtra;
	int windowExtra;
	void* instance;
	void* icon;
	void* cursor;
	void* backgroundBrush;
	const unsigned short* menuName;
	const unsigned short* className;
} WNDCLASSW;

typedef struct Window
{
	struct Window* next;
	int classIndex;
} Window;

static char* _ClassNames[MAX_CLASSES];
static WNDPROC _ClassProcs[MAX_CLASSES];
static int _ClassCount;
static Window* _Windows;

static int FindClass( const char* name )
{
	int i;
	for( i = 0; name != NULL && i < _ClassCount; i++ )
	{
		if( _ClassNames[i] != NULL && strcmp( _ClassNames[i], name ) == 0 )
			return i;
	}
	return -1;
}

/* Returns the class atom, or 0 on failure. */
unsigned short RegisterClassW( const WNDCLASSW* wndClass )
{
	char* name = Utf16ToUtf8( wndClass->className );
	int index = 0;
	while( index < _ClassCount && _ClassNames[index] != NULL )
		index++;
	if( name == NULL || 0 <= FindClass( name ) || index == MAX_CLASSES )
	{
		free( name );
		return 0;
	}
	if( index == _ClassCount )
		_ClassCount++;
	_ClassNames[index] = name;
	_ClassProcs[index] = wndClass->wndProc;
	return (unsigned short)(0xC000 + index);
}

/* Returns nonzero on success; its place is taken by the next class registered. */
int UnregisterClassW( const unsigned short* className, void* instance )
{
	char* name = Utf16ToUtf8( className );
	int index = FindClass( name );
	Window* window;
	free( name );
	if( index < 0 )
		return 0;
	for( window = _Windows; window != NULL; window = window->next )
	{
		if( window->classIndex == index )
			return 0;
	}
	free( _ClassNames[index] );
	_ClassNames[index] = NULL;
	return 1;
}

/* Imported under this name with the default (ANSI) char set: the class name comes as UTF-8. */
void* CreateWindowEx( unsigned int exStyle, const char* className, const char* windowName,
		unsigned int style, int x, int y, int width, int height,
		void* parent, void* menu, void* instance, void* param )
{
	int index = FindClass( className );
	Window* window;
	if( index < 0 )
		return NULL;
	window = malloc( sizeof(Window) );
	window->classIndex = index;
	window->next = _Windows;
	_Windows = window;
	return window;
}

int DestroyWindow( void* hWnd )
{
	Window** link;
	for( link = &_Windows; *link != NULL; link = &(*link)->next )
	{
		if( *link == hWnd )
		{
			*link = (*link)->next;
			free( hWnd );
			return 1;
		}
	}
	return 0;
}

intptr_t SendMessageW( void* hWnd, int msg, intptr_t wParam, intptr_t lParam )
{
	Window* window;
	for( window = _Windows; window != NULL; window = window->next )
	{
		if( window == hWnd )
			return _ClassProcs[window->classIndex]( hWnd, msg, wParam, lParam );
	}
	return 0;
}

short GetKeyState( int keyCode ) { return 0; }

/* Returns the X keysym of a virtual-key code that a replayed key can carry, or NoSymbol. */
static KeySym VirtualKeyToKeySym( unsigned char vk )
{
	static const unsigned char codes[] = {
		0x25, 0x26, 0x27, 0x28, 0x24, 0x23, 0x21, 0x22, 0x0D, 0x08, 0x09, 0x1B, 0x2E, 0x20 };
	static const KeySym keySyms[] = {
		XK_Left, XK_Up, XK_Right, XK_Down, XK_Home, XK_End, XK_Prior, XK_Next,
		XK_Return, XK_BackSpace, XK_Tab, XK_Escape, XK_Delete, XK_space };
	int i;
	for( i = 0; i < (int)sizeof(codes); i++ )
	{
		if( codes[i] == vk )
			return keySyms[i];
	}
	if( '0' <= vk && vk <= '9' )
		return XK_0 + (vk - '0');
	if( 'A' <= vk && vk <= 'Z' )
		return XK_a + (vk - 'A');
	return NoSymbol;
}

void keybd_event( unsigned char vk, unsigned char scanCode, unsigned int flags, void* extraInfo )
{
	static Display* display;
	KeySym keySym = VirtualKeyToKeySym( vk );
	KeyCode keyCode;
	if( keySym == NoSymbol || (display == NULL && (display = XOpenDisplay( NULL )) == NULL) )
		return;
	keyCode = XKeysymToKeycode( display, keySym );
	if( keyCode == 0 )
		return;
	XTestFakeKeyEvent( display, keyCode, (flags & 0x0002) == 0, CurrentTime ); /* KEYEVENTF_KEYUP */
	XFlush( display );
}

int MessageBeep( unsigned int type ) { return 0; }
int ShowWindow( void* hWnd, int command ) { return 0; }
void* GetParent( void* hWnd ) { return NULL; }
int GetClientRect( void* hWnd, void* rect ) { return 0; }
int GetCaretPos( void* point ) { return 0; }
int SetCaretPos( int x, int y ) { return 0; }
intptr_t GetWindowLongW( void* hWnd, int index ) { return 0; }
intptr_t SetWindowLongW( void* hWnd, int index, intptr_t newLong ) { return 0; }
