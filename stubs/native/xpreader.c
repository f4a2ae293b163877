/*
 * Stand-in for xpreader, the API library of the screen reader XP Reader that XpReaderSpeaker
 * (Sgry.TelnoRix/src/Sgry/XpReaderSpeaker.cs) calls. No reader is behind it: XP Reader counts as
 * running only while AIB_SPEECH_LOG is set, and each spoken text and each stop is appended to that
 * file as a line, "xpreader: speak <text>" or "xpreader: stop".
 */
#include "speechlog.h"

int XpReaderIsRunning( void ) { return SpeechIsRunning(); }
int XpReaderSpeak( const unsigned short* text ) { return SpeechLog( "xpreader: speak ", text ); }
int XpReaderStop( void ) { return SpeechLog( "xpreader: stop", NULL ); }
