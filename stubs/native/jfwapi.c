/*
 * Stand-in for jfwapi, the API library of the screen reader JAWS that JawsSpeaker
 * (Sgry.TelnoRix/src/Sgry/JawsSpeaker.cs) calls. No reader is behind it: JAWS counts as running
 * only while AIB_SPEECH_LOG is set, and each spoken text and each stop is appended to that file as
 * a line, "jaws: speak <text>" or "jaws: stop".
 */
#include "speechlog.h"

int JFWIsRunning( void ) { return SpeechIsRunning(); }
int JFWSayString( const unsigned short* text, int interrupt ) { return SpeechLog( "jaws: speak ", text ); }
int JFWStopSpeech( void ) { return SpeechLog( "jaws: stop", NULL ); }
