/*
 * Stand-in for PinCtrl.dll, the driver of the braille display that NbsEngine
 * (Sgry.TelnoRix/src/AT/NbsEngine.cs) calls. There is no device behind it: it reports driver
 * version 2.0 (so NbsEngine uses the 2.0 forms of PinCtrlInit and PinCtrlWrite, which share their
 * entry points with the 1.x forms), keeps the settings it is given and returns them on the matching
 * Get calls, and lets init, attach and lock succeed.
 *
 * What the display would show is appended to the file named by the environment variable
 * PINCTRL_LOG, one line each:
 *   write "<the bytes>" <cursor start> <cursor end>   (a line written; positions as given, 1-based)
 *   clear                                             (PinCtrlFlush)
 *   detach                                            (PinCtrlWinPinDetach)
 *   key <the press>                                   (a key press sent, see below)
 *   pinkey <ch> <start> <end>                         (PinCtrlPinKeySet: a WinPin key's answer)
 * PinCtrlEnumComPort reports the port numbers listed in PINCTRL_COMPORTS (e.g. "1,3"); none when
 * it is unset. Both variables are read at each call.
 *
 * The display's keys are pressed from the file named by PINCTRL_KEYS, one press a line:
 *   touch N     the cursor-routing key over byte N (0-based) of the line shown
 *   next, prev  the line-shift keys
 *   up, down, left, right
 *   winpin N    a WinPin key with code N
 *   vk N        another key with code N (sent with N in both wParam and lParam; NbsEngine takes
 *               such a key's code from lParam)
 * As the device reports its keys when its driver next talks to it, after each write or clear is
 * logged the presses not yet sent (the stand-in remembers how far it has read, and starts anew
 * when PINCTRL_KEYS names another file) are sent one after the other to the owner window given to
 * PinCtrlInit, through SendMessageW of the user32 stand-in in this library's folder, on the
 * caller's thread, as the messages NbsEngine's message sink reads.
 * None is sent while one is being handled (its handler writes to the display again).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define WM_KEYDOWN 0x0464
#define WM_SHIFT_TO_LINE 0x0466
#define WM_WINPIN_KEY 0x070f

typedef intptr_t (*SENDMESSAGE)( void* hWnd, int msg, intptr_t wParam, intptr_t lParam );

static int _Attached;
static int _CurSw;
static int _PinStatus;
static int _TenyakuMode;
static int _TenyakuMaxCol = 32;
static void* _Owner;
static char _KeysPath[4096];
static long _KeysRead;
static int _SendingKeys;

static FILE* OpenLog( void )
{
	const char* path = getenv( "PINCTRL_LOG" );
	return (path != NULL && path[0] != '\0') ? fopen( path, "a" ) : NULL;
}

static void Log( const char* line )
{
	FILE* log = OpenLog();
	if( log != NULL )
	{
		fprintf( log, "%s\n", line );
		fclose( log );
	}
}

/* Gets SendMessageW of libuser32.so in the folder of this library, or NULL. */
static SENDMESSAGE GetSendMessage( void )
{
	Dl_info info;
	char path[4096];
	char* slash;
	void* user32;
	if( dladdr( (void*)GetSendMessage, &info ) == 0 || strlen( info.dli_fname ) + 16 > sizeof(path) )
		return NULL;
	strcpy( path, info.dli_fname );
	slash = strrchr( path, '/' );
	strcpy( (slash != NULL) ? slash + 1 : path, "libuser32.so" );
	user32 = dlopen( path, RTLD_LAZY );
	return (user32 != NULL) ? (SENDMESSAGE)dlsym( user32, "SendMessageW" ) : NULL;
}

/* Returns the key code (Keys.Left, Up, Right, Down) of an arrow key's name, or 0. */
static int ArrowKey( const char* name )
{
	static const char* names[] = { "left", "up", "right", "down" };
	int i;
	for( i = 0; i < 4; i++ )
	{
		if( strcmp( name, names[i] ) == 0 )
			return 37 + i;
	}
	return 0;
}

/* Sends the presses in PINCTRL_KEYS not yet sent, unless one is being handled. */
static void SendKeys( void )
{
	const char* path = getenv( "PINCTRL_KEYS" );
	SENDMESSAGE sendMessage;
	FILE* keys;
	char line[64], logLine[80];
	int n;
	if( _SendingKeys || path == NULL || path[0] == '\0' || (sendMessage = GetSendMessage()) == NULL )
		return;
	if( strcmp( path, _KeysPath ) != 0 )
	{
		snprintf( _KeysPath, sizeof(_KeysPath), "%s", path );
		_KeysRead = 0;
	}
	_SendingKeys = 1;
	while( (keys = fopen( path, "r" )) != NULL )
	{
		fseek( keys, _KeysRead, SEEK_SET );
		if( fgets( line, sizeof(line), keys ) == NULL || strchr( line, '\n' ) == NULL )
		{
			fclose( keys );
			break;
		}
		_KeysRead = ftell( keys );
		fclose( keys );
		line[strcspn( line, "\r\n" )] = '\0';
		snprintf( logLine, sizeof(logLine), "key %s", line );
		Log( logLine );
		if( sscanf( line, "touch %d", &n ) == 1 )
			sendMessage( _Owner, WM_KEYDOWN, 0xA7, n + 1 ); /* Keys.BrowserForward */
		else if( strcmp( line, "next" ) == 0 || strcmp( line, "prev" ) == 0 )
			sendMessage( _Owner, WM_SHIFT_TO_LINE, (line[0] == 'n') ? 0x0101 : 0x0102, 0 );
		else if( 0 < (n = ArrowKey( line )) )
			sendMessage( _Owner, WM_KEYDOWN, n, 0 ); /* lparam 0: key down and up */
		else if( sscanf( line, "winpin %d", &n ) == 1 )
			sendMessage( _Owner, WM_WINPIN_KEY, n, 0 );
		else if( sscanf( line, "vk %d", &n ) == 1 )
			sendMessage( _Owner, WM_KEYDOWN, n, n );
	}
	_SendingKeys = 0;
}

int PinCtrlGetVersion( void ) { return 0x00020000; }

/* 2.0 form; 1.x took (owner, deviceId, showsCursor, port, portSpeed). Returns 0 on success. */
int PinCtrlInit( void* ownerWindow, int deviceId, int cursorType, int statusType, int port, int portSpeed )
{
	_Owner = ownerWindow;
	_CurSw = cursorType;
	_PinStatus = statusType;
	return 0;
}

int PinCtrlEnd( void ) { _Attached = 0; return 1; }
int PinCtrlIsWinPin( void ) { return _Attached; }
int PinCtrlWinPinAttach( void ) { _Attached = 1; return 1; }

/* Returns 0 when not attached. */
int PinCtrlWinPinDetach( int flushDisplay )
{
	if( !_Attached )
		return 0;
	_Attached = 0;
	Log( "detach" );
	return 1;
}

int PinCtrlWinPinLock( int doLock ) { return 1; }

/* 2.0 form; 1.x took no status cells. Writes nothing and returns 0 (FALSE) when not attached. */
int PinCtrlWrite( const unsigned char* data, int dataLength, const unsigned char* status,
		int cursorStartPos, int cursorEndPos, int outMode, int endMode )
{
	FILE* log;
	if( !_Attached )
		return 0;
	log = OpenLog();
	if( log != NULL )
	{
		fputs( "write \"", log );
		fwrite( data, 1, dataLength, log );
		fprintf( log, "\" %d %d\n", cursorStartPos, cursorEndPos );
		fclose( log );
	}
	SendKeys();
	return 1;
}

int PinCtrlFlush( void ) { Log( "clear" ); SendKeys(); return 1; }

/* With a NULL table or a size of 0, returns the number of ports; else fills the table. */
int PinCtrlEnumComPort( int* outComPortNumberTable, int maxTableSize )
{
	const char* ports = getenv( "PINCTRL_COMPORTS" );
	char* end;
	int count = 0;
	while( ports != NULL && *ports != '\0' )
	{
		long port = strtol( ports, &end, 10 );
		if( end == ports )
			break;
		if( outComPortNumberTable != NULL && 0 < maxTableSize )
		{
			if( maxTableSize <= count )
				break;
			outComPortNumberTable[count] = (int)port;
		}
		count++;
		ports = (*end == ',') ? end + 1 : end;
	}
	return count;
}

int PinCtrlGetPinStatus( void ) { return _PinStatus; }
int PinCtrlSetPinStatus( int statusType ) { _PinStatus = statusType; return 1; }
int PinCtrlGetPinCurSw( void ) { return _CurSw; }
int PinCtrlSetPinCurSw( int show ) { _CurSw = show; return 1; }
int PinCtrlGetPinTenyakuMode( void ) { return _TenyakuMode; }
int PinCtrlSetPinTenyakuMode( int isTenyakuMode ) { _TenyakuMode = isTenyakuMode; return 1; }
int PinCtrlGetPinTenyakuMaxCol( void ) { return _TenyakuMaxCol; }
int PinCtrlSetPinTenyakuMaxCol( int maxCol ) { _TenyakuMaxCol = maxCol; return 1; }

/* Settings with no Get call: taken and not read back. */
int PinCtrlSetPinCharAttr( int isTenKanji ) { return 1; }
int PinCtrlSetPinCharDetail( int isDetailModeOn ) { return 1; }
int PinCtrlSetPinTenKanji( int isEightDotTenKanji ) { return 1; }
int PinCtrlSetPinEiji( int systemId ) { return 1; }
int PinCtrlSetPinTabWidth( int tabWidthId ) { return 1; }

/* Keys handed back to the driver: there is no device to act on them (a WinPin key's is logged). */
int PinCtrlTenyakuKeySet( int bDownKey ) { return 1; }

int PinCtrlPinKeySet( unsigned char ch, int startPos, int endPos )
{
	char line[48];
	snprintf( line, sizeof(line), "pinkey %d %d %d", ch, startPos, endPos );
	Log( line );
	return 1;
}
