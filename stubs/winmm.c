/* Stand-in for winmm.dll's PlaySound: there is no sound device here. Each call is reported on
 * standard error (the file, with backslashes read as '/', whether it exists, and the flags),
 * or a stop when the path is null. Returns whether the file was found.
 * Built by CommonBase.csproj into libwinmm.so, beside CommonBase.dll. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int PlaySound(const char *sound, int hmod, int flags)
{
	char *path, *p;
	int found;
	if (sound == NULL) {
		fprintf(stderr, "winmm PlaySound: stop\n");
		return 1;
	}
	path = strdup(sound);
	for (p = path; *p; p++)
		if (*p == '\\') *p = '/';
	found = access(path, R_OK) == 0;
	fprintf(stderr, "winmm PlaySound: %s exists=%d flags=0x%x%s%s\n", path, found, flags,
		(flags & 0x1) ? " SND_ASYNC" : "", (flags & 0x8) ? " SND_LOOP" : "");
	free(path);
	return found;
}
