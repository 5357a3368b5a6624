/*
 * Stand-in for JETTDLLEX.dll, the library of the JETT.CE handheld that the installer asks
 * whether it may install. This machine is no such device, so IsJETTCE always answers 0.
 */
int IsJETTCE(void)
{
	return 0;
}
