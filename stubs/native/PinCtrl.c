/*
 * Stand-in for PinCtrl.dll, the driver of the braille display that NbsEngine
 * (004_SgryTelnoRix/src/AT/NbsEngine.cs) calls. There is no device behind it: it reports driver
 * version 2.0 (so NbsEngine uses the 2.0 forms of PinCtrlInit and PinCtrlWrite, which share their
 * entry points with the 1.x forms), keeps the settings it is given and returns them on the matching
 * Get calls, and lets init, attach and lock succeed. It sends no keys.
 *
 * What the display would show is appended to the file named by the environment variable
 * PINCTRL_LOG, one line each:
 *   write "<the bytes>" <cursor start> <cursor end>   (a line written; positions as given, 1-based)
 *   clear                                             (PinCtrlFlush)
 *   detach                                            (PinCtrlWinPinDetach)
 * PinCtrlEnumComPort reports the port numbers listed in PINCTRL_COMPORTS (e.g. "1,3"); none when
 * it is unset. Both variables are read at each call.
 */
#include <stdio.h>
#include <stdlib.h>

static int _Attached;
static int _CurSw;
static int _PinStatus;
static int _TenyakuMode;
static int _TenyakuMaxCol = 32;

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

int PinCtrlGetVersion( void ) { return 0x00020000; }

/* 2.0 form; 1.x took (owner, deviceId, showsCursor, port, portSpeed). Returns 0 on success. */
int PinCtrlInit( void* ownerWindow, int deviceId, int cursorType, int statusType, int port, int portSpeed )
{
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
	return 1;
}

int PinCtrlFlush( void ) { Log( "clear" ); return 1; }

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

/* Keys handed back to the driver: there is no device to act on them. */
int PinCtrlTenyakuKeySet( int bDownKey ) { return 1; }
int PinCtrlPinKeySet( unsigned char ch, int startPos, int endPos ) { return 1; }
