/*
 * Shared by the native stand-ins (not a library of its own): Mono on Linux passes a string
 * marshalled as LPWStr in UTF-16 (2-byte units, not wchar_t); this turns it into UTF-8.
 */
#include <stdlib.h>

/* Returns a new UTF-8 copy (to be freed) of a NUL-terminated UTF-16 string, or NULL for NULL. */
static char* Utf16ToUtf8( const unsigned short* text )
{
	size_t length = 0, i;
	unsigned char* utf8;
	unsigned char* p;
	if( text == NULL )
		return NULL;
	while( text[length] != 0 )
		length++;
	utf8 = p = malloc( length * 3 + 1 );
	for( i = 0; i < length; i++ )
	{
		unsigned long c = text[i];
		if( 0xD800 <= c && c < 0xDC00 && 0xDC00 <= text[i + 1] && text[i + 1] < 0xE000 )
		{
			c = 0x10000 + ((c - 0xD800) << 10) + (text[i + 1] - 0xDC00);
			i++;
		}
		if( c < 0x80 )
		{
			*p++ = (unsigned char)c;
		}
		else if( c < 0x800 )
		{
			*p++ = 0xC0 | (c >> 6);
			*p++ = 0x80 | (c & 0x3F);
		}
		else if( c < 0x10000 )
		{
			*p++ = 0xE0 | (c >> 12);
			*p++ = 0x80 | ((c >> 6) & 0x3F);
			*p++ = 0x80 | (c & 0x3F);
		}
		else
		{
			*p++ = 0xF0 | (c >> 18);
			*p++ = 0x80 | ((c >> 12) & 0x3F);
			*p++ = 0x80 | ((c >> 6) & 0x3F);
			*p++ = 0x80 | (c & 0x3F);
		}
	}
	*p = '\0';
	return (char*)utf8;
}
