/*
 * Stand-in for the entry points of Windows' kernel32.dll that the suite calls through DllImport
 * (Sgry.Win32's console calls and the terminal's Ctrl+Break), so that the code runs here; it is
 * not Windows. Each answers as Windows does when nothing happens: no console is made or found, and
 * no Ctrl event is sent. Each GenerateConsoleCtrlEvent call is appended as a line,
 * "GenerateConsoleCtrlEvent <event> <process group>", to the file named by AIB_KERNEL32_LOG when
 * that is set (read at each call).
 */
#include <stdio.h>
#include <stdlib.h>

int AllocConsole( void ) { return 0; }
void* GetConsoleWindow( void ) { return NULL; }

int GenerateConsoleCtrlEvent( unsigned int ctrlEvent, unsigned int processGroupId )
{
	const char* path = getenv( "AIB_KERNEL32_LOG" );
	FILE* log = (path != NULL && path[0] != '\0') ? fopen( path, "a" ) : NULL;
	if( log != NULL )
	{
		fprintf( log, "GenerateConsoleCtrlEvent %u %u\n", ctrlEvent, processGroupId );
		fclose( log );
	}
	return 0;
}
