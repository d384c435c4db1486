/* Stand-in for Windows' kernel32 LoadLibrary and FreeLibrary, over dlopen and dlclose.
   Under Mono, kernel32.dll resolves into the runtime itself, so a process finds these two only
   when this shared object is preloaded into it (LD_PRELOAD). The tests' build makes it:
   gcc -shared -fPIC -o kernel32.so stubs/kernel32.c -ldl */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *fileName)
{
    /* Windows takes both separators; dlopen only the slash. */
    char *path = strdup(fileName), *c;
    for (c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    void *module = dlopen(path, RTLD_NOW);
    free(path);
    return module;
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
