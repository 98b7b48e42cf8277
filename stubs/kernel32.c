/*
 * Stand-in for kernel32.dll's LoadLibrary and FreeLibrary on machines that aren't Windows,
 * over dlopen and dlclose.
 */
#include <dlfcn.h>

/* NULL (IntPtr.Zero) when the library cannot be loaded. */
void *LoadLibrary(const char *dllToLoad)
{
	return dlopen(dllToLoad, RTLD_NOW);
}

int FreeLibrary(void *hModule)
{
	return dlclose(hModule) == 0;
}
