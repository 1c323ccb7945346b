/* Stand-in for the WebIM chat client (WEBIM/WebIM.exe beside DalroBex.exe): it writes the arguments it
   was started with to WebIM.log beside itself and keeps running until it is ended. Native, so that
   Mono's Process.GetProcessesByName("WebIM") finds it. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char path[4096];
    const char *slash = strrchr(argv[0], '/');
    snprintf(path, sizeof path, "%.*sWebIM.log", slash ? (int)(slash - argv[0] + 1) : 0, argv[0]);
    FILE *log = fopen(path, "a");
    if (log) {
        for (int i = 1; i < argc; i++)
            fprintf(log, i > 1 ? " %s" : "%s", argv[i]);
        fputc('\n', log);
        fclose(log);
    }
    for (;;)
        pause();
}
