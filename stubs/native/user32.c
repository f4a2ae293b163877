/*
 * Stand-in for Windows' user32.dll: only MessageBeep so far, which Sgry.Win32 calls to beep.
 * Nothing sounds here; it returns what Windows returns on success.
 */
int MessageBeep( unsigned int type )
{
	(void)type;
	return 1;
}
