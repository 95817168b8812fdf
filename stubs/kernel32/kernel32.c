/* Stand-in for kernel32.dll, loaded by Mono as libkernel32.so for DllImport("kernel32.dll"): only
   SetLocalTime, which SystemDateTime declares and InstallUpdates calls to sync the clock with the
   server. It records the asked time as "kernel32|SetLocalTime yyyy-mm-dd hh:mm:ss" in
   $SOLVORIX_STUB_LOG (default ./stubs.log), never sets the clock, and reports success. */
#include <stdio.h>
#include <stdlib.h>

typedef struct { short Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds; } SystemTime;

int SetLocalTime(const SystemTime *t)
{
    const char *path = getenv("SOLVORIX_STUB_LOG");
    FILE *f = fopen(path && *path ? path : "stubs.log", "a");
    if (f) {
        fprintf(f, "kernel32|SetLocalTime %04d-%02d-%02d %02d:%02d:%02d\n",
                t->Year, t->Month, t->Day, t->Hour, t->Minute, t->Second);
        fclose(f);
    }
    return 1;
}
