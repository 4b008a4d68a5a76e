/* Stand-in for Windows CE's coredll.dll, the device OS: the entry points that A.U.R.A. reaches
 * off the device. Mono finds it through the dllmap entries in AURA.exe.config. */
#include <spawn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

extern char **environ;

typedef struct {
	intptr_t hProcess;
	intptr_t hThread;
	int32_t ProcessId;
	int32_t ThreadId;
} PROCESS_INFORMATION;

/* No window of the device has the input focus here. */
intptr_t GetFocus(void)
{
	return 0;
}

/* There is no input method to switch here: the message is not handled. */
int SendMessage(intptr_t hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
	return 0;
}

/* There is no speaker here: says whether the sound file can be found, and plays nothing. */
int PlaySound(const char *sound, intptr_t hMod, uint32_t flags)
{
	return sound != NULL && access(sound, R_OK) == 0;
}

/* Starts the named program (looked up on PATH unless it is a path; the device's backslashes are
 * read as this machine's separator) with the command line as its one argument. */
int CreateProcess(const char *image, const char *cmdLine, void *pa, void *ta, int inherit,
	int flags, void *env, void *dir, void *si, PROCESS_INFORMATION *pi)
{
	char *path, *p;
	char *argv[3] = { NULL, NULL, NULL };
	pid_t pid;
	int rc;

	if (image == NULL || *image == '\0') {
		image = cmdLine;
		cmdLine = NULL;
	}
	if (image == NULL)
		return 0;
	path = strdup(image);
	for (p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	argv[0] = path;
	if (cmdLine != NULL && *cmdLine != '\0')
		argv[1] = (char *)cmdLine;
	rc = posix_spawnp(&pid, path, NULL, NULL, argv, environ);
	free(path);
	if (rc != 0)
		return 0;
	if (pi != NULL) {
		pi->hProcess = pid;
		pi->hThread = pid;
		pi->ProcessId = pid;
		pi->ThreadId = pid;
	}
	return 1;
}

int CloseHandle(intptr_t hObject)
{
	return 1;
}
