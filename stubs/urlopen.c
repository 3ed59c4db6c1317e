/* Stand-in for the desktop's URL handler, preloaded into mono (stubs/run). Mono cannot open a URL
   with Process.Start on Linux, so a path holding "http...://" passes for an executable here, and
   running it runs $BROWSER with the URL. Every other call goes to libc. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

static const char *Url(const char *Path)
{
    const char *Scheme = Path ? strstr(Path, "http") : NULL;
    const char *Colon = Scheme ? strstr(Scheme, "://") : NULL;
    return (Colon && Colon - Scheme <= 5) ? Scheme : NULL;
}

int access(const char *Path, int Mode)
{
    if (Url(Path))
        return 0;
    return ((int (*)(const char *, int))dlsym(RTLD_NEXT, "access"))(Path, Mode);
}

int stat(const char *Path, struct stat *Buf)
{
    if (Url(Path))
    {
        memset(Buf, 0, sizeof *Buf);
        Buf->st_mode = S_IFREG | 0755;
        return 0;
    }
    return ((int (*)(const char *, struct stat *))dlsym(RTLD_NEXT, "stat"))(Path, Buf);
}

int execve(const char *Path, char *const Argv[], char *const Envp[])
{
    const char *Link = Url(Path);
    if (Link)
    {
        char *Browser[] = { getenv("BROWSER"), (char *)Link, NULL };
        return ((int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve"))(Browser[0], Browser, Envp);
    }
    return ((int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve"))(Path, Argv, Envp);
}
