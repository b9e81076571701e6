/* Stand-in for kernel32.dll's GetPrivateProfileString and WritePrivateProfileString,
 * which Linux lacks. It does the real ini work on the file it is given; only these two calls.
 * Built by CommonBase.csproj into libkernel32.so; CommonBase.dll.config maps kernel32.dll to it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
	char *e;
	while (isspace((unsigned char)*s)) s++;
	e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
	return s;
}

/* If line is "[name]", returns name (trimmed, in place); else NULL. */
static char *section_of(char *line)
{
	char *s = trim(line), *e;
	if (*s != '[' || !(e = strchr(s, ']'))) return NULL;
	*e = '\0';
	return trim(s + 1);
}

/* If line is "key=value" with the key given (case-insensitive), returns the value; else NULL. */
static char *value_of(char *line, const char *key)
{
	char *eq = strchr(line, '=');
	if (!eq) return NULL;
	*eq = '\0';
	if (strcasecmp(trim(line), key) != 0) { *eq = '='; return NULL; }
	return trim(eq + 1);
}

unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def,
	char *ret, unsigned int size, const char *file)
{
	char line[4096], *val = NULL, *sec;
	int in_sec = 0;
	unsigned int n;
	FILE *fp = fopen(file, "r");
	if (fp) {
		while (!val && fgets(line, sizeof line, fp)) {
			if ((sec = section_of(line)) != NULL)
				in_sec = strcasecmp(sec, app) == 0;
			else if (in_sec)
				val = value_of(line, key);
		}
		fclose(fp);
	}
	if (!val) val = (char *)(def ? def : "");
	if (size == 0) return 0;
	n = strlen(val);
	if (n > size - 1) n = size - 1;
	memcpy(ret, val, n);
	ret[n] = '\0';
	return n;
}

int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
	char **lines = NULL, buf[4096], copy[4096], *sec;
	size_t count = 0, i, insert_at = 0;
	int in_sec = 0, found_sec = 0, done = 0;
	FILE *fp = fopen(file, "r");
	if (fp) {
		while (fgets(buf, sizeof buf, fp)) {
			buf[strcspn(buf, "\r\n")] = '\0';
			lines = realloc(lines, (count + 1) * sizeof *lines);
			lines[count++] = strdup(buf);
		}
		fclose(fp);
	}
	for (i = 0; i < count && !done; i++) {
		strcpy(copy, lines[i]);
		if ((sec = section_of(copy)) != NULL) {
			in_sec = strcasecmp(sec, app) == 0;
			if (in_sec) { found_sec = 1; insert_at = i + 1; }
		} else if (in_sec) {
			if (value_of(copy, key)) {
				snprintf(buf, sizeof buf, "%s=%s", key, value);
				free(lines[i]);
				lines[i] = strdup(buf);
				done = 1;
			} else if (*trim(copy)) {
				insert_at = i + 1;
			}
		}
	}
	if (!(fp = fopen(file, "w"))) return 0;
	for (i = 0; i < count; i++) {
		if (!done && found_sec && i == insert_at) fprintf(fp, "%s=%s\n", key, value);
		fprintf(fp, "%s\n", lines[i]);
		free(lines[i]);
	}
	if (!done && found_sec && insert_at == count) fprintf(fp, "%s=%s\n", key, value);
	if (!found_sec) fprintf(fp, "[%s]\n%s=%s\n", app, key, value);
	free(lines);
	return fclose(fp) == 0;
}
