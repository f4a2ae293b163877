/*
 * Stand-in for the braille file conversion library behind Sgry.TelnoRix.AT.BrlCvt (BrlCvt.dll),
 * the engine that turns Japanese text into braille files. It is not rebuilt here: this stand-in
 * does no braille coding at all. It copies the Shift_JIS text it is given into the output file,
 * folded at the parameter's characters per line (a two-byte character counts as one and is never
 * split) and broken into pages of its lines per page, pages separated by a form feed line. When
 * page numbers are asked for, each page starts with its number, from the first page number,
 * right-aligned; that line counts among the page's lines. The format selects nothing else. Each
 * conversion is logged as one line to the log file path.
 *
 * Returns: 0 success, 1 source unreadable, 2 output unwritable, 3 invalid options.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Sgry.TelnoRix.AT.BrlCvtParam, field for field. */
typedef struct
{
	int maxColumn;
	int maxLine;
	int usePageNum;
	int startPageNum;
	int alnumCharType;
	int jaCharType;
	int tenjiMode;
} BrlCvtParam;

static char _LogFilePath[4096];

int BrlCvtGetVersion( void )
{
	return 0x00010000;
}

int BrlCvtInit( void )
{
	return 0;
}

void BrlCvtSetLogFilePath( const char* path )
{
	snprintf( _LogFilePath, sizeof(_LogFilePath), "%s", path ? path : "" );
}

static int IsLeadByte( unsigned char c )
{
	return (0x81 <= c && c <= 0x9f) || (0xe0 <= c && c <= 0xfc);
}

typedef struct
{
	FILE* file;
	const BrlCvtParam* param;
	int lineInPage; /* lines written on the current page */
	int page;
} Writer;

/* Writes one output line, starting a new page (and its number) as needed. */
static void WriteLine( Writer* w, const char* text, size_t len )
{
	if( w->lineInPage == w->param->maxLine )
	{
		fputs( "\f\r\n", w->file );
		w->lineInPage = 0;
		w->page++;
	}
	if( w->lineInPage == 0 && w->param->usePageNum == 1 )
	{
		fprintf( w->file, "%*d\r\n", w->param->maxColumn, w->page );
		w->lineInPage++;
	}
	fwrite( text, 1, len, w->file );
	fputs( "\r\n", w->file );
	w->lineInPage++;
}

static int Convert( const char* sourcePath, const char* outputPath, int format, const BrlCvtParam* param )
{
	FILE *in, *out;
	char *text;
	long size;
	Writer w;
	size_t pos = 0, lineStart = 0, count = 0;

	if( format < 0 || 3 < format || param->maxColumn < 1
	 || param->maxLine < (param->usePageNum == 1 ? 2 : 1) )
		return 3;
	if( sourcePath == NULL || (in = fopen(sourcePath, "rb")) == NULL )
		return 1;
	fseek( in, 0, SEEK_END );
	size = ftell( in );
	rewind( in );
	text = malloc( size + 1 );
	if( size < 0 || text == NULL || fread(text, 1, size, in) != (size_t)size )
	{
		fclose( in );
		free( text );
		return 1;
	}
	fclose( in );
	if( outputPath == NULL || (out = fopen(outputPath, "wb")) == NULL )
	{
		free( text );
		return 2;
	}

	w.file = out;
	w.param = param;
	w.lineInPage = 0;
	w.page = param->startPageNum;
	while( pos < (size_t)size )
	{
		unsigned char c = text[pos];
		if( c == '\r' || c == '\n' )
		{
			WriteLine( &w, text + lineStart, pos - lineStart );
			pos += (c == '\r' && pos + 1 < (size_t)size && text[pos + 1] == '\n') ? 2 : 1;
			lineStart = pos;
			count = 0;
			continue;
		}
		if( count == (size_t)param->maxColumn )
		{
			WriteLine( &w, text + lineStart, pos - lineStart );
			lineStart = pos;
			count = 0;
		}
		pos += (IsLeadByte(c) && pos + 1 < (size_t)size) ? 2 : 1;
		count++;
	}
	if( lineStart < pos )
		WriteLine( &w, text + lineStart, pos - lineStart );
	free( text );
	return fclose( out ) == 0 ? 0 : 2;
}

int BrlCvtConvertFromKanji( const char* sourcePath, const char* outputPath, int format, BrlCvtParam* param )
{
	int result = Convert( sourcePath, outputPath, format, param );
	FILE* log;

	if( _LogFilePath[0] != '\0' && (log = fopen(_LogFilePath, "ab")) != NULL )
	{
		fprintf( log, "source=%s output=%s format=%d maxColumn=%d maxLine=%d result=%d\n",
				 sourcePath, outputPath, format, param->maxColumn, param->maxLine, result );
		fclose( log );
	}
	return result;
}
