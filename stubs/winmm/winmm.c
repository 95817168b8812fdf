/* Stand-in for winmm.dll (Windows MCI audio), loaded by Mono as libwinmm.so for DllImport("winmm.dll"):
   mciSendString for the "mpegvideo" commands Mp3Events sends (open, setaudio, play [from a to b] notify,
   pause, resume, status position|length|mode, close) and waveOutSetVolume. No sound is made: the length
   comes from the mp3's MPEG Layer III frames, the position follows the wall clock while playing, and the
   end of a "notify" play posts MM_MCINOTIFY (0x3B9, wParam MCI_NOTIFY_SUCCESSFUL, lParam device id) to
   the window through Mono's WinForms (XplatUI.PostMessage via the embedding API). The watcher thread that
   posts it meets the runtime only for that call: it attaches (mono_thread_attach), posts, then detaches both
   from the managed side (mono_thread_detach) and from the runtime's thread list (mono_thread_info_detach), so
   that between notifications the collector, which under hybrid suspend waits for every registered thread,
   does not wait on it, and at shutdown the runtime does not wait for it either. Every command and its
   result is appended to $SOLVORIX_STUB_LOG (default ./stubs.log) as "winmm|...". */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

enum { ErrUnknownKeyword = 259, ErrUnknownCommand = 261, ErrDeviceName = 263, ErrParamOverflow = 268,
       ErrBadInteger = 270, ErrMissingParam = 273, ErrFileNotFound = 275, ErrInternal = 277,
       ErrOutOfRange = 282, ErrDuplicateAlias = 289 };
enum { Stopped, Playing, Paused };

typedef struct Device {
    char Alias[256], File[1024];
    int Id, Mode, Volume, Left, Right, Audio;
    long Length, Pos, To;      /* ms; Pos is the position at Start while playing */
    double Start;              /* clock (ms) when playing last (re)started */
    intptr_t Notify;           /* hwnd to notify when this play ends */
    struct Device *Next;
} Device;

static Device *Devices;
static int NextId = 1;
static pthread_mutex_t Lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t Watcher;
static int WatcherStarted;

static void Log(const char *fmt, ...)
{
    const char *path = getenv("SOLVORIX_STUB_LOG");
    FILE *f = fopen(path && *path ? path : "stubs.log", "a");
    if (!f) return;
    va_list ap; va_start(ap, fmt);
    fputs("winmm|", f); vfprintf(f, fmt, ap); fputc('\n', f);
    va_end(ap); fclose(f);
}

static double NowMs(void)
{
    struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000.0 + t.tv_nsec / 1e6;
}

/* Length in ms from the MPEG-1/2/2.5 Layer III frame headers, after an ID3v2 tag; -1 if no frame. */
static long Mp3Length(const char *path)
{
    static const int Br1[16] = {0,32,40,48,56,64,80,96,112,128,160,192,224,256,320,0};
    static const int Br2[16] = {0,8,16,24,32,40,48,56,64,80,96,112,128,144,160,0};
    static const int Sr[4] = {44100, 48000, 32000, 0};
    FILE *f = fopen(path, "rb");
    if (!f) return -1;
    fseek(f, 0, SEEK_END); long n = ftell(f); fseek(f, 0, SEEK_SET);
    unsigned char *b = malloc(n > 0 ? n : 1);
    n = b ? (long)fread(b, 1, n, f) : 0; fclose(f);
    long i = 0, frames = 0; double ms = 0;
    if (n >= 10 && !memcmp(b, "ID3", 3))
        i = 10 + ((b[6] & 127) << 21 | (b[7] & 127) << 14 | (b[8] & 127) << 7 | (b[9] & 127)) + (b[5] & 0x10 ? 10 : 0);
    while (i + 4 <= n) {
        int ver = b[i+1] >> 3 & 3, layer = b[i+1] >> 1 & 3, bri = b[i+2] >> 4, sri = b[i+2] >> 2 & 3, pad = b[i+2] >> 1 & 1;
        if (b[i] != 0xFF || (b[i+1] & 0xE0) != 0xE0 || ver == 1 || layer != 1 || bri == 0 || bri == 15 || sri == 3) { i++; continue; }
        int sr = Sr[sri] >> (ver == 3 ? 0 : ver == 2 ? 1 : 2);
        int br = (ver == 3 ? Br1 : Br2)[bri] * 1000;
        int samples = ver == 3 ? 1152 : 576;
        i += samples / 8 * br / sr + pad;
        ms += samples * 1000.0 / sr; frames++;
    }
    free(b);
    return frames ? (long)(ms + 0.5) : -1;
}

static long Position(Device *d)
{
    if (d->Mode != Playing) return d->Pos;
    long p = d->Pos + (long)(NowMs() - d->Start);
    return p < d->To ? p : d->To;
}

/* Posts MM_MCINOTIFY through Mono's WinForms from this (non-Mono) thread. */
static void PostNotify(intptr_t hwnd, intptr_t wparam, intptr_t lparam, const char *alias)
{
    static void *(*RootDomain)(void), *(*Attach)(void *), (*Detach)(void *), (*InfoDetach)(void), *(*ImageLoaded)(const char *),
                *(*ClassFromName)(void *, const char *, const char *), *(*MethodFromName)(void *, const char *, int),
                *(*Invoke)(void *, void *, void **, void **);
    if (!Invoke) {
        RootDomain = dlsym(RTLD_DEFAULT, "mono_get_root_domain");
        Attach = dlsym(RTLD_DEFAULT, "mono_thread_attach");
        Detach = dlsym(RTLD_DEFAULT, "mono_thread_detach");
        InfoDetach = dlsym(RTLD_DEFAULT, "mono_thread_info_detach");
        ImageLoaded = dlsym(RTLD_DEFAULT, "mono_image_loaded");
        ClassFromName = dlsym(RTLD_DEFAULT, "mono_class_from_name");
        MethodFromName = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
        Invoke = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    }
    void *image = NULL, *klass = NULL, *method = NULL, *thread = NULL, *exc = NULL;
    int msg = 0x3B9;
    if (RootDomain && Attach && Detach && InfoDetach && ImageLoaded && ClassFromName && MethodFromName && Invoke) {
        thread = Attach(RootDomain());
        if ((image = ImageLoaded("System.Windows.Forms")) && (klass = ClassFromName(image, "System.Windows.Forms", "XplatUI"))
            && (method = MethodFromName(klass, "PostMessage", 4))) {
            void *args[4] = { &hwnd, &msg, &wparam, &lparam };
            Invoke(method, NULL, args, &exc);
        }
        Detach(thread);
        InfoDetach();
    }
    Log("notify %s hwnd=0x%lx MM_MCINOTIFY wParam=%ld lParam=%ld %s", alias, (long)hwnd, (long)wparam, (long)lparam,
        !method ? "(not posted: no Mono WinForms)" : exc ? "(PostMessage threw)" : "posted");
}

/* Ends plays that reached their end and posts their notifications. */
static void *Watch(void *unused)
{
    (void)unused;
    for (;;) {
        intptr_t hwnd = 0; long id = 0; char alias[256] = "";
        pthread_mutex_lock(&Lock);
        for (Device *d = Devices; d; d = d->Next)
            if (d->Mode == Playing && Position(d) >= d->To) {
                d->Mode = Stopped; d->Pos = d->To;
                Log("%s reached %ld ms, stopped", d->Alias, d->To);
                if (d->Notify) { hwnd = d->Notify; id = d->Id; strcpy(alias, d->Alias); d->Notify = 0; break; }
            }
        pthread_mutex_unlock(&Lock);
        if (hwnd) PostNotify(hwnd, 1, id, alias);
        else usleep(10000);
    }
    return NULL;
}

static int ParseMs(const char *s, long *v)
{
    char *e;
    *v = strtol(s, &e, 10);
    return *s && !*e && *v >= 0 ? 0 : ErrBadInteger;
}

static Device *Find(const char *alias)
{
    for (Device *d = Devices; d; d = d->Next)
        if (!strcasecmp(d->Alias, alias)) return d;
    return NULL;
}

/* Splits a command into words; a "quoted string" is one word. */
static int Split(char *s, char **w, int max)
{
    int n = 0;
    while (*s && n < max) {
        while (*s == ' ' || *s == '\t') s++;
        if (!*s) break;
        if (*s == '"') { w[n++] = ++s; while (*s && *s != '"') s++; }
        else { w[n++] = s; while (*s && *s != ' ' && *s != '\t') s++; }
        if (*s) *s++ = 0;
    }
    return n;
}

static int Run(char **w, int n, intptr_t hwnd, char *ret, int retLen)
{
    if (n < 2) return n ? ErrMissingParam : ErrUnknownCommand;
    const char *cmd = w[0];
    if (!strcasecmp(cmd, "open")) {
        const char *alias = w[1];
        for (int i = 2; i < n; i++) {
            if (!strcasecmp(w[i], "type") && i + 1 < n) i++;
            else if (!strcasecmp(w[i], "alias") && i + 1 < n) alias = w[++i];
            else return ErrUnknownKeyword;
        }
        if (Find(alias)) return ErrDuplicateAlias;
        char path[1024];
        snprintf(path, sizeof path, "%s", w[1]);
        for (char *p = path; *p; p++) if (*p == '\\') *p = '/';   /* the player builds paths with '\' */
        if (access(path, R_OK)) return ErrFileNotFound;
        long len = Mp3Length(path);
        if (len < 0) return ErrInternal;
        Device *d = calloc(1, sizeof *d);
        snprintf(d->Alias, sizeof d->Alias, "%s", alias);
        snprintf(d->File, sizeof d->File, "%s", path);
        d->Id = NextId++; d->Length = d->To = len; d->Volume = 1000; d->Left = d->Right = d->Audio = 1;
        d->Next = Devices; Devices = d;
        Log("%s opened: id %d, %s, length %ld ms", d->Alias, d->Id, d->File, len);
        return 0;
    }
    Device *d = Find(w[1]);
    if (!d) return ErrDeviceName;
    if (!strcasecmp(cmd, "close")) {
        for (Device **p = &Devices; *p; p = &(*p)->Next)
            if (*p == d) { *p = d->Next; break; }
        free(d);
        return 0;
    }
    if (!strcasecmp(cmd, "play")) {
        long from = -1, to = d->Length; int notify = 0;
        for (int i = 2; i < n; i++) {
            if (!strcasecmp(w[i], "notify")) notify = 1;
            else if (!strcasecmp(w[i], "from") || !strcasecmp(w[i], "to")) {
                if (i + 1 >= n) return ErrMissingParam;
                if (ParseMs(w[i + 1], !strcasecmp(w[i], "from") ? &from : &to)) return ErrBadInteger;
                i++;
            } else return ErrUnknownKeyword;
        }
        if (from > d->Length || to > d->Length || (from >= 0 && from > to)) return ErrOutOfRange;
        d->Pos = from >= 0 ? from : Position(d);
        if (d->Pos > to) d->Pos = to;
        d->To = to; d->Mode = Playing; d->Start = NowMs();
        d->Notify = notify ? hwnd : 0;
        if (!WatcherStarted) {
            /* The watcher runs in this library until the process ends: keep it mapped when Mono
               unloads its native libraries at shutdown (else the thread faults in unmapped code). */
            Dl_info self;
            if (dladdr((void *)Watch, &self)) dlopen(self.dli_fname, RTLD_NOW | RTLD_NODELETE);
            WatcherStarted = !pthread_create(&Watcher, NULL, Watch, NULL);
        }
        return 0;
    }
    if (!strcasecmp(cmd, "pause")) {
        if (d->Mode == Playing) { d->Pos = Position(d); d->Mode = Paused; }
        return 0;
    }
    if (!strcasecmp(cmd, "resume")) {
        if (d->Mode == Paused) { d->Mode = Playing; d->Start = NowMs(); }
        return 0;
    }
    if (!strcasecmp(cmd, "status")) {
        if (n < 3) return ErrMissingParam;
        char v[32];
        if (!strcasecmp(w[2], "length")) snprintf(v, sizeof v, "%ld", d->Length);
        else if (!strcasecmp(w[2], "position")) snprintf(v, sizeof v, "%ld", Position(d));
        else if (!strcasecmp(w[2], "mode"))
            strcpy(v, d->Mode == Paused ? "paused" : d->Mode == Playing && Position(d) < d->To ? "playing" : "stopped");
        else return ErrUnknownKeyword;
        if (!ret || retLen <= (int)strlen(v)) return ErrParamOverflow;
        strcpy(ret, v);
        return 0;
    }
    if (!strcasecmp(cmd, "setaudio")) {
        if (n == 3 && (!strcasecmp(w[2], "on") || !strcasecmp(w[2], "off"))) { d->Audio = !strcasecmp(w[2], "on"); return 0; }
        if (n == 4 && (!strcasecmp(w[2], "left") || !strcasecmp(w[2], "right"))
            && (!strcasecmp(w[3], "on") || !strcasecmp(w[3], "off"))) {
            *(!strcasecmp(w[2], "left") ? &d->Left : &d->Right) = !strcasecmp(w[3], "on");
            return 0;
        }
        if (n == 5 && !strcasecmp(w[2], "volume") && !strcasecmp(w[3], "to")) {
            long v;
            if (ParseMs(w[4], &v)) return ErrBadInteger;
            if (v > 1000) return ErrOutOfRange;
            d->Volume = (int)v;
            return 0;
        }
        return n < 3 ? ErrMissingParam : ErrUnknownKeyword;
    }
    return ErrUnknownCommand;
}

int mciSendString(const char *command, char *ret, int retLen, intptr_t hwnd)
{
    char buf[2048], *w[16] = {0};
    snprintf(buf, sizeof buf, "%s", command ? command : "");
    if (ret && retLen > 0) *ret = 0;
    pthread_mutex_lock(&Lock);
    int rc = Run(w, Split(buf, w, 16), hwnd, ret, retLen);
    Device *d = Find(w[1] ? w[1] : "");
    char state[160] = "";
    if (d)
        snprintf(state, sizeof state, "  [%s, pos %ld, volume %d, left %s, right %s, audio %s%s]",
                 d->Mode == Playing ? "playing" : d->Mode == Paused ? "paused" : "stopped", Position(d), d->Volume,
                 d->Left ? "on" : "off", d->Right ? "on" : "off", d->Audio ? "on" : "off", d->Notify ? ", notify" : "");
    Log("%s = %d%s%s%s%s", command ? command : "", rc, ret && *ret ? " \"" : "", ret && *ret ? ret : "",
        ret && *ret ? "\"" : "", state);
    pthread_mutex_unlock(&Lock);
    return rc;
}

unsigned int waveOutSetVolume(intptr_t hwo, unsigned int volume)
{
    Log("waveOutSetVolume device 0x%lx left %u right %u = 0", (long)hwo, volume & 0xFFFF, volume >> 16);
    return 0;
}
