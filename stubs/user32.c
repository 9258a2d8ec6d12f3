/* Stand-in for the few calls the programs make into Windows' user32.dll; not the real library.
 * Built with gcc into libuser32.so beside each program's exe. The magnifier's main window
 * (class "ZT11MainWindow") "exists" while the folder named by ZOOMTEXT_HOME does, and a message
 * posted to it is appended, by its registered name and wParam, to ZOOMTEXT_HOME/zoomtext.log. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define MAGNIFIER_WINDOW ((void *)0x2011)
#define FIRST_MESSAGE 0xC000
#define MAX_MESSAGES 64

static char messages[MAX_MESSAGES][256];
static unsigned int message_count;

static int magnifier_running(void)
{
    const char *home = getenv("ZOOMTEXT_HOME");
    struct stat st;
    return home && *home && stat(home, &st) == 0 && S_ISDIR(st.st_mode);
}

static void *find_magnifier(const char *class_name)
{
    return class_name && strcmp(class_name, "ZT11MainWindow") == 0 && magnifier_running()
        ? MAGNIFIER_WINDOW : NULL;
}

/* Mono passes wide strings as UTF-16; the names used here are plain ASCII. */
static void narrow(const uint16_t *wide, char *out, size_t size)
{
    size_t i = 0;
    for (; wide && wide[i] && i + 1 < size; i++)
        out[i] = (char)wide[i];
    out[i] = '\0';
}

void *FindWindowA(const char *class_name, const char *window_name)
{
    (void)window_name;
    return find_magnifier(class_name);
}

void *FindWindowW(const uint16_t *class_name, const uint16_t *window_name)
{
    char name[256];
    (void)window_name;
    if (!class_name) return NULL;
    narrow(class_name, name, sizeof name);
    return find_magnifier(name);
}

unsigned int RegisterWindowMessageW(const uint16_t *wide_name)
{
    char name[256];
    unsigned int i;
    narrow(wide_name, name, sizeof name);
    for (i = 0; i < message_count; i++)
        if (strcmp(messages[i], name) == 0) return FIRST_MESSAGE + i;
    if (message_count == MAX_MESSAGES) return 0;
    strcpy(messages[message_count], name);
    return FIRST_MESSAGE + message_count++;
}

int PostMessage(void *window, unsigned int message, intptr_t wparam, intptr_t lparam)
{
    char path[4096];
    FILE *log;
    (void)lparam;
    if (window != MAGNIFIER_WINDOW || !magnifier_running()) return 0;
    snprintf(path, sizeof path, "%s/zoomtext.log", getenv("ZOOMTEXT_HOME"));
    if (!(log = fopen(path, "a"))) return 0;
    if (message >= FIRST_MESSAGE && message < FIRST_MESSAGE + message_count)
        fprintf(log, "%s %ld\n", messages[message - FIRST_MESSAGE], (long)wparam);
    else
        fprintf(log, "message %u %ld\n", message, (long)wparam);
    fclose(log);
    return 1;
}
