/*
 * Shared by the screen reader stand-ins (jfwapi.c, xpreader.c), not a library of its own: the
 * reader counts as running only while the environment variable AIB_SPEECH_LOG names a file (read
 * at each call), and what it is told is appended to that file, one line each.
 */
#include <stdio.h>
#include "utf16.h"

static int SpeechIsRunning( void )
{
	const char* path = getenv( "AIB_SPEECH_LOG" );
	return path != NULL && path[0] != '\0';
}

/* Appends the words and the text (if any) as a line; returns 1, or 0 when no reader runs. */
static int SpeechLog( const char* words, const unsigned short* text )
{
	FILE* log;
	char* utf8;
	if( !SpeechIsRunning() || (log = fopen( getenv( "AIB_SPEECH_LOG" ), "a" )) == NULL )
		return 0;
	utf8 = Utf16ToUtf8( text );
	fprintf( log, "%s%s\n", words, (utf8 != NULL) ? utf8 : "" );
	free( utf8 );
	fclose( log );
	return 1;
}
