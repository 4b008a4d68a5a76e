/* Stand-in for Windows' user32.dll MessageBoxW, for AURA-Setup: prints the box on the terminal
 * and, for OK/Cancel and Yes/No, reads the answer from standard input (y, yes or ok mean OK or
 * Yes; anything else, or the end of input, Cancel or No). */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

#define MB_OKCANCEL 1
#define MB_YESNO 4
#define IDOK 1
#define IDCANCEL 2
#define IDYES 6
#define IDNO 7

/* Writes a UTF-16 string as UTF-8. */
static void put_utf16(const uint16_t *s)
{
	uint32_t c;
	for (; s != NULL && *s; s++) {
		c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (c < 0x80)
			putchar(c);
		else if (c < 0x800)
			printf("%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else if (c < 0x10000)
			printf("%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
		else
			printf("%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
}

int MessageBoxW(intptr_t hWnd, const uint16_t *text, const uint16_t *caption, uint32_t type)
{
	char answer[64];
	int yes;
	uint32_t buttons = type & 0xF;

	printf("[");
	put_utf16(caption);
	printf("]\n");
	put_utf16(text);
	printf("\n");
	if (buttons != MB_OKCANCEL && buttons != MB_YESNO) {
		printf("[OK]\n");
		fflush(stdout);
		return IDOK;
	}
	printf(buttons == MB_YESNO ? "[Yes/No] " : "[OK/Cancel] ");
	fflush(stdout);
	yes = fgets(answer, sizeof answer, stdin) != NULL;
	if (yes) {
		answer[strcspn(answer, "\r\n")] = '\0';
		yes = !strcasecmp(answer, "y") || !strcasecmp(answer, "yes") || !strcasecmp(answer, "ok");
	}
	printf("%s\n", buttons == MB_YESNO ? (yes ? "Yes" : "No") : (yes ? "OK" : "Cancel"));
	fflush(stdout);
	if (buttons == MB_YESNO)
		return yes ? IDYES : IDNO;
	return yes ? IDOK : IDCANCEL;
}
