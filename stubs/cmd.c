/*
 * Stand-in for cmd.exe, the device's command shell. "cmd.exe /c FILE" prints each line of
 * FILE, read from the root folder, and ends: the device's CAB installer (wceload.exe) and the
 * Bluetooth CABs that run.bat hands it are not here.
 */
#include <stdio.h>
#include <strings.h>

int main(int argc, char *argv[])
{
	char path[4096];
	char line[4096];
	FILE *f;

	if(argc < 3 || strcasecmp(argv[1], "/c") != 0) return 1;
	snprintf(path, sizeof(path), "/%s", argv[2]);
	f = fopen(path, "r");
	if(f == NULL) return 1;
	while(fgets(line, sizeof(line), f) != NULL) fputs(line, stdout);
	fclose(f);
	return 0;
}
