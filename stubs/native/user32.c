/* Stand-in for the Windows user32 window functions that Acc and the editor call, for Mono on
 * Linux. This machine has no Windows desktop: no top-level window is registered with a class
 * and title, so FindWindow finds none, and bringing a window forward has nothing to act on. */
#include <stddef.h>

void *FindWindow(const char *className, const char *title) { return NULL; }
int SetForegroundWindow(void *hWnd) { return hWnd != NULL; }
