/* Stand-in for the one Windows kernel32 call the planning algorithms make, LoadLibrary, which
 * preloads an engine library by a relative Windows path. Here it turns the backslashes into
 * slashes and opens the library with dlopen; it returns the handle, or 0 when the file is not
 * there, as LoadLibrary does. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void* LoadLibrary(const char* fileName)
{
    if (!fileName)
        return 0;
    char* path = strdup(fileName);
    for (char* c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    void* handle = dlopen(path, RTLD_NOW | RTLD_GLOBAL);
    free(path);
    return handle;
}
