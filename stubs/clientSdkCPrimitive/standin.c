// Stand-in for the native engine, which can't be had: plays a broker from an INI data file (broker.ini beside it, or $HORIZON_STANDIN_DATA).
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <dlfcn.h>
#include <fnmatch.h>
#include <ifaddrs.h>
#include <libgen.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/utsname.h>
#include <time.h>
#include <unistd.h>
#include "exports.h"

enum { E_CONNECTING = 1, E_CONNECTED, E_HANDOFF, E_CONNECTION_FAILED, E_AUTH_REQUIRED, E_AUTHENTICATING, E_AUTH_FAILED, E_LOGGED_IN, E_LOADED,
       E_ALL_ICONS_READY = 11, E_LOCKED, E_UNLOCKED = 14, E_LAUNCHING = 16, E_LAUNCH_FAILED, E_LAUNCH_DONE, E_PRELAUNCH_FAILED,
       E_SESSION_READY = 23, E_SESSION_CONNECTING, E_SESSION_LOADING, E_SESSION_CONNECTED, E_SESSION_DISCONNECTED = 31, E_SESSION_ENDED = 33,
       E_LOGGING_OUT = 38, E_LOGGED_OUT = 40, E_ERROR_WARNING = 60, E_CERTIFICATE_ERROR = 66, E_LAST = 115 };
enum { A_DISCLAIMER = 1, A_SECURID_PASSCODE, A_SECURID_NEXT_TOKENCODE, A_PASSWORD = 6, A_PASSWORD_EXPIRED, A_CERT_AUTH, A_ANONYMOUS = 15, A_OAUTH_CODE = 18 };
enum { T_SERVER = 1, T_ENT, T_SESSION, T_AUTH, T_CERTERR, T_CONN, T_CERTS, T_CERT, T_CTX, T_BLOB, T_FOLDER };

static pthread_mutex_t L = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;  // guards all state; never held while calling managed code
#define LOCK pthread_mutex_lock(&L)
#define UNLOCK pthread_mutex_unlock(&L)
static char *sdup(const char *s) { return s ? strdup(s) : NULL; }
static void set(char **dst, const char *s) { char *o = *dst; *dst = sdup(s); free(o); }
static char *fmt(const char *f, ...) { va_list a; va_start(a, f); char *s = NULL; if (vasprintf(&s, f, a) < 0) s = NULL; va_end(a); return s; }
// Adds s to the list *l, after sep where the list already has an item.
static void append(char **l, const char *sep, const char *s) { char *n = *l ? fmt("%s%s%s", *l, sep, s) : sdup(s); free(*l); *l = n; }
static int same(const char *a, const char *b) { return a && b && !strcasecmp(a, b); }

// ---- data file ----
typedef struct { char *k, *v; } Kv;
typedef struct { char *kind, *name; Kv *kv; int n; } Sec;
static Sec *secs; static int nsecs, loaded, delay_ms;
static char datapath[4096];

static char *trim(char *s) { while (*s == ' ' || *s == '\t') s++; char *e = s + strlen(s); while (e > s && strchr(" \t\r\n", e[-1])) *--e = 0; return s; }
static const char *get(Sec *s, const char *k) { for (int i = 0; s && i < s->n; i++) if (!strcasecmp(s->kv[i].k, k)) return s->kv[i].v; return NULL; }
static void put(Sec *s, const char *k, const char *v) {
  for (int i = 0; i < s->n; i++) if (!strcasecmp(s->kv[i].k, k)) { set(&s->kv[i].v, v); return; }
  s->kv = realloc(s->kv, (s->n + 1) * sizeof(Kv)); s->kv[s->n++] = (Kv){ strdup(k), strdup(v) };
}
static int flag(Sec *s, const char *k, int dflt) { const char *v = get(s, k); return v && *v ? strchr("yYtT1", *v) != NULL : dflt; }
static int num(Sec *s, const char *k, int dflt) { const char *v = get(s, k); return v && *v ? atoi(v) : dflt; }
// Walks a comma-separated list: returns the next trimmed item in buf, or 0 at the end.
static int item(const char **p, char *buf, size_t n) {
  while (*p && **p) { const char *c = strchr(*p, ','); size_t len = c ? (size_t)(c - *p) : strlen(*p);
    snprintf(buf, n, "%.*s", (int)len, *p); *p = c ? c + 1 : *p + len; char *t = trim(buf); memmove(buf, t, strlen(t) + 1); if (*buf) return 1; }
  return 0;
}
static int inlist(const char *list, const char *x) { char b[256]; while (item(&list, b, sizeof b)) if (same(b, x)) return 1; return 0; }
static Sec *find(const char *kind, const char *name) { for (int i = 0; i < nsecs; i++) if (same(secs[i].kind, kind) && (name ? same(secs[i].name, name) : !secs[i].name)) return &secs[i]; return NULL; }

static void load(void) {
  if (loaded) return; loaded = 1;
  const char *env = getenv("HORIZON_STANDIN_DATA"); Dl_info di;
  if (env && *env) snprintf(datapath, sizeof datapath, "%s", env);
  else if (dladdr((void *)load, &di) && di.dli_fname) { char *c = strdup(di.dli_fname); snprintf(datapath, sizeof datapath, "%s/broker.ini", dirname(c)); free(c); }
  FILE *f = fopen(datapath, "r"); char line[8192]; Sec *cur = NULL;
  while (f && fgets(line, sizeof line, f)) {
    char *s = trim(line);
    if (!*s || *s == ';' || *s == '#') continue;
    if (*s == '[') { char *e = strchr(s, ']'); if (e) *e = 0; s = trim(s + 1); char *sp = strpbrk(s, " \t");
      secs = realloc(secs, (nsecs + 1) * sizeof(Sec)); cur = &secs[nsecs++]; *cur = (Sec){ 0 };
      if (sp) { *sp = 0; cur->name = strdup(trim(sp + 1)); } cur->kind = strdup(s); continue; }
    char *eq = strchr(s, '='); if (!eq || !cur) continue; *eq = 0; put(cur, trim(s), trim(eq + 1));
  }
  if (f) fclose(f);
  delay_ms = num(find("client", NULL), "delay_ms", 0);
}
static int serves(Sec *u, const char *host) { const char *l = get(u, "servers"); return !l || !*l || inlist(l, host); }
static Sec *user_for(const char *host, const char *name, const char *need) {
  if (!name) return NULL; const char *n = strrchr(name, '\\'); n = n ? n + 1 : name; char b[256]; snprintf(b, sizeof b, "%s", n); char *at = strchr(b, '@'); if (at) *at = 0;
  Sec *u = find("user", b); return u && serves(u, host) && (!need || get(u, need)) ? u : NULL;
}
static size_t unbase64(const char *in, unsigned char **out) {
  static const char *tab = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/"; size_t n = 0; unsigned v = 0; int bits = 0;
  *out = malloc(strlen(in) * 3 / 4 + 3);
  for (; *in && *in != '='; in++) { const char *p = strchr(tab, *in); if (!p) continue; v = v << 6 | (unsigned)(p - tab); if ((bits += 6) >= 8) (*out)[n++] = (unsigned char)(v >> (bits -= 8)); }
  return n;
}

// ---- objects: a type tag and a reference count; Clone adds a reference and returns the same handle ----
typedef struct Handler { struct Obj *owner; HzEventCb cb; void *ud; struct Handler *next; } Handler;
typedef struct Obj { int tag, rc; void (*dtor)(struct Obj *); Handler *hs; } Obj;
static void *mk(size_t size, int tag, void (*dtor)(Obj *)) { Obj *o = calloc(1, size); o->tag = tag; o->rc = 1; o->dtor = dtor; return o; }
static void *ref(void *o) { if (o) { LOCK; ((Obj *)o)->rc++; UNLOCK; } return o; }
static void unref(void *p) { Obj *o = p; if (!o) return; LOCK; if (--o->rc == 0) { if (o->dtor) o->dtor(o); free(o); } UNLOCK; }
static void *is(void *p, int tag) { return p && ((Obj *)p)->tag == tag ? p : NULL; }
static void *add_handler(void *o, HzEventCb cb, void *ud) {
  if (!o || !cb) return NULL; Handler *h = calloc(1, sizeof *h); h->owner = ref(o); h->cb = cb; h->ud = ud;
  LOCK; h->next = ((Obj *)o)->hs; ((Obj *)o)->hs = h; UNLOCK; return h;
}
void HzEventToken_Free(void *t) {
  Handler *h = t; if (!h) return; LOCK;
  for (Handler **p = &h->owner->hs; *p; p = &(*p)->next) if (*p == h) { *p = h->next; break; }
  UNLOCK; unref(h->owner); free(h);
}
typedef struct { Obj o; size_t n; unsigned char d[]; } Blob;
static Blob *blob(const void *p, size_t n) { Blob *b = mk(sizeof(Blob) + n + 1, T_BLOB, NULL); b->n = n; if (p) memcpy(b->d, p, n); return b; }

// ---- the loop: a time-ordered queue serviced by HzClient_RunLoop ----
typedef struct Item { double due; long seq; Obj *target; int code; Obj *hold; void *arg; HzInvokeCb fn; void *ud; char *log; int level; struct Item *next; } Item;
static pthread_mutex_t Q = PTHREAD_MUTEX_INITIALIZER; static pthread_cond_t QC = PTHREAD_COND_INITIALIZER;
static Item *queue; static long seqn; static int stopping, stopped;
static HzLogCb log_cb; static int log_min = 3;
static double now(void) { struct timespec t; clock_gettime(CLOCK_REALTIME, &t); return t.tv_sec + t.tv_nsec / 1e9; }
static void enqueue(Item *it) {
  pthread_mutex_lock(&Q); it->seq = seqn++; Item **p = &queue;
  while (*p && (*p)->due <= it->due) p = &(*p)->next;
  it->next = *p; *p = it; pthread_cond_signal(&QC); pthread_mutex_unlock(&Q);
}
static void later(double due, HzInvokeCb fn, void *ud) { Item *it = calloc(1, sizeof *it); it->due = due; it->fn = fn; it->ud = ud; enqueue(it); }
static void say(int level, const char *f, ...) {
  if (!log_cb || level < log_min) return; va_list a; va_start(a, f); Item *it = calloc(1, sizeof *it);
  if (vasprintf(&it->log, f, a) < 0) { free(it); va_end(a); return; } va_end(a); it->level = level; it->due = now(); enqueue(it);
}
typedef struct Server Server;
static void keep(Server *s, int code, Obj *hold);
static void run(Item *it) {
  if (it->fn) it->fn(it->ud);
  if (it->log && log_cb) log_cb("standin", it->level, it->log);
  if (it->target) {
    LOCK; int n = 0; for (Handler *h = it->target->hs; h; h = h->next) n++;
    HzEventCb cbs[n ? n : 1]; void *uds[n ? n : 1]; n = 0; for (Handler *h = it->target->hs; h; h = h->next) { cbs[n] = h->cb; uds[n++] = h->ud; } UNLOCK;
    while (n--) cbs[n](it->code, it->arg, uds[n]);  // in the order of registration
    if (it->target->tag == T_SERVER) keep((Server *)it->target, it->code, it->hold); else unref(it->hold);
    unref(it->target);
  }
  free(it->log); free(it);
}
void HzClient_RunLoop(void) {
  pthread_mutex_lock(&Q); stopped = 0;
  while (!stopping) {
    if (!queue) { pthread_cond_wait(&QC, &Q); continue; }
    double d = queue->due - now();
    if (d > 0) { struct timespec t; clock_gettime(CLOCK_REALTIME, &t); long ns = t.tv_nsec + (long)(d * 1e9); t.tv_sec += ns / 1000000000; t.tv_nsec = ns % 1000000000; pthread_cond_timedwait(&QC, &Q, &t); continue; }
    Item *it = queue; queue = it->next; pthread_mutex_unlock(&Q); run(it); pthread_mutex_lock(&Q);
  }
  stopping = 0; pthread_mutex_unlock(&Q);
}
void HzClient_StopLoop(void) { pthread_mutex_lock(&Q); stopping = stopped = 1; pthread_cond_broadcast(&QC); pthread_mutex_unlock(&Q); }
bool HzClient_InvokeAsync(HzInvokeCb cb, void *ud) { if (!cb || stopped) return false; later(now(), cb, ud); return true; }
void HzClient_SetupLog(int32_t level, int32_t maxDebugLogs, HzLogCb cb) { (void)maxDebugLogs; log_cb = cb; log_min = level; }

// ---- client ----
static int cert_mode = 2, fips, split_mks, mic_opt, audio_opt, printer_redirect, printer_opt, protect, unity_off, ghi_mks;
static char locale[64];
static void store(void), restore(void);  // the engine's own settings file, below the devices
bool HzClient_Init(const char *loc) { pthread_mutex_lock(&Q); stopped = 0; pthread_mutex_unlock(&Q); LOCK; load(); restore(); snprintf(locale, sizeof locale, "%s", loc ? loc : ""); int n = nsecs; UNLOCK;
  say(3, "Client initialised for locale '%s' with broker data %s (%d sections)", locale, datapath, n); return true; }
// The client is gone: what it left queued must not reach the next client's loop.
void HzClient_Exit(void) {
  pthread_mutex_lock(&Q); Item *it = queue; queue = NULL; pthread_mutex_unlock(&Q);
  while (it) { Item *n = it->next; unref(it->hold); unref(it->target); free(it->log); free(it); it = n; }
}
void HzClient_SetCertificateMode(int32_t m) { cert_mode = m; }
void HzClient_SetFIPSModeEnabled(int32_t v) { fips = v; }            bool HzClient_IsFIPSModeEnabled(void) { return fips; }
void HzClient_SetSplitMKSWindowAllowed(int32_t v) { split_mks = v; } bool HzClient_IsSplitMKSWindowAllowed(void) { return split_mks; }
void HzClient_SetMicrophoneDeviceOption(int32_t v) { mic_opt = v; store(); } int32_t HzClient_GetMicrophoneDeviceOption(void) { return mic_opt; }
void HzClient_SetAudioOutDeviceSelectOption(int32_t v) { audio_opt = v; store(); } int32_t HzClient_GetAudioOutDeviceSelectOption(void) { return audio_opt; }
bool HzClient_SetPrinterRedirect(int32_t v) { printer_redirect = v; return true; }
bool HzClient_SetPrinterRedirectOption(int32_t v) { printer_opt = v; store(); return true; } int32_t HzClient_GetPrinterRedirectOption(void) { return printer_opt; }
void HzClient_SetHznProtectServiceEnabled(int32_t v) { protect = v; } bool HzClient_IsHznProtectServiceEnabled(void) { return protect; }
void HzClient_SetForceUnityOff(int32_t v) { unity_off = v; }         bool HzClient_GetForceUnityOff(void) { return unity_off; }
void HzClient_SetGHIMessagesOverMKSControl(int32_t v) { ghi_mks = v; } bool HzClient_GetGHIMessagesOverMKSControl(void) { return ghi_mks; }
static const char *client_kv(const char *k) { LOCK; load(); const char *v = get(find("client", NULL), k); UNLOCK; return v; }
const char *HzClient_GetMarketVersion(void) { return client_kv("market_version"); }
const char *HzClient_GetProductVersion(void) { return client_kv("product_version"); }
const char *HzClient_GetBuildNumber(void) { return client_kv("build_number"); }
const char *HzClient_GetCopyrightYears(void) { return client_kv("copyright_years"); }
const char *HzClient_GetClientType(void) { static struct utsname u; uname(&u); return u.sysname; }
const char *HzClient_GetHostName(void) { static char h[256]; gethostname(h, sizeof h - 1); return h; }
const char *HzClient_GetDomain(void) { static char d[256]; if (getdomainname(d, sizeof d - 1) || !strcmp(d, "(none)")) d[0] = 0; return d; }
static const char *iface(int mac) {
  static char ip[64], hw[32]; struct ifaddrs *a, *i; ip[0] = hw[0] = 0; if (getifaddrs(&a)) return "";
  for (i = a; i; i = i->ifa_next) if (i->ifa_addr && i->ifa_addr->sa_family == AF_INET && strcmp(i->ifa_name, "lo")) {
    inet_ntop(AF_INET, &((struct sockaddr_in *)i->ifa_addr)->sin_addr, ip, sizeof ip);
    char p[300]; snprintf(p, sizeof p, "/sys/class/net/%s/address", i->ifa_name); FILE *f = fopen(p, "r");
    if (f) { if (fgets(hw, sizeof hw, f)) trim(hw); else hw[0] = 0; fclose(f); } break; }
  freeifaddrs(a); char *t = trim(hw); memmove(hw, t, strlen(t) + 1); return mac ? hw : ip;
}
const char *HzClient_GetIpAddress(void) { return iface(0); }
const char *HzClient_GetMacAddress(void) { return iface(1); }

// ---- lists ----
typedef struct Node { void *data; struct Node *next; } Node;
void *HzList_Create(void) { return NULL; }
void *HzList_Append(void *l, void *d) { Node *n = calloc(1, sizeof *n), **p = (Node **)&l; n->data = d; while (*p) p = &(*p)->next; *p = n; return l; }
int32_t HzList_Length(void *l) { int n = 0; for (Node *x = l; x; x = x->next) n++; return n; }
void *HzList_GetData(void *l, int32_t i) { for (Node *x = l; x; x = x->next) if (i-- == 0) return x->data; return NULL; }
void HzList_Foreach(void *l, HzForeachCb f, void *ud) { for (Node *x = l; x && f; x = x->next) if (!f(x->data, ud)) break; }
static void free_list(void *l) { for (Node *x = l, *nx; x; x = nx) { nx = x->next; unref(x->data); free(x); } }
typedef struct { int n; char **v; } StrList;
void *HzStringList_Create(void) { return calloc(1, sizeof(StrList)); }
void HzStringList_Append(void *p, const char *s) { StrList *l = p; if (!l) return; l->v = realloc(l->v, (l->n + 1) * sizeof(char *)); l->v[l->n++] = strdup(s ? s : ""); }
int32_t HzStringList_Length(void *p) { return p ? ((StrList *)p)->n : 0; }
const char *HzStringList_GetString(void *p, int32_t i) { StrList *l = p; return l && i >= 0 && i < l->n ? l->v[i] : NULL; }
void HzStringList_Foreach(void *p, HzForeachCb f, void *ud) { StrList *l = p; for (int i = 0; l && f && i < l->n; i++) if (!f(l->v[i], ud)) break; }
void *HzStringList_Free(void *p) { StrList *l = p; for (int i = 0; l && i < l->n; i++) free(l->v[i]); if (l) free(l->v); free(l); return NULL; }
static StrList *strlist(const char *csv) { StrList *l = HzStringList_Create(); char b[256]; while (item(&csv, b, sizeof b)) HzStringList_Append(l, b); return l; }
void *HzString_Get(void *s) { return s; }
void *HzString_Free(void *s) { free(s); return NULL; }
typedef struct { StrList folders; int removable; } FolderRedir;
void *HzFolderRedirSetting_Create(void) { return calloc(1, sizeof(FolderRedir)); }
void *HzFolderRedirSetting_AddSharedFolder(void *p, const char *f) { if (p) HzStringList_Append(&((FolderRedir *)p)->folders, f); return p; }
void *HzFolderRedirSetting_SetAllowAccessRemovable(void *p, int32_t v) { if (p) ((FolderRedir *)p)->removable = v; return p; }
void *HzFolderRedirSetting_Free(void *p) { FolderRedir *r = p; if (r) { for (int i = 0; i < r->folders.n; i++) free(r->folders.v[i]); free(r->folders.v); free(r); } return NULL; }

// ---- certificates ----
typedef struct { Obj o; Blob *der; Sec *user; } Cert;
typedef struct { Obj o; int n; Cert *v[16]; } Certs;
static void cert_dtor(Obj *o) { unref(((Cert *)o)->der); }
static void certs_dtor(Obj *o) { Certs *c = (Certs *)o; for (int i = 0; i < c->n; i++) unref(c->v[i]); }
static Cert *cert_from(const char *b64, Sec *user) { if (!b64 || !*b64) return NULL; unsigned char *d; size_t n = unbase64(b64, &d); Cert *c = mk(sizeof *c, T_CERT, cert_dtor); c->der = blob(d, n); c->user = user; free(d); return c; }
static Certs *certs(void) { return mk(sizeof(Certs), T_CERTS, certs_dtor); }
static void certs_add(Certs *l, Cert *c) { if (c && l->n < 16) l->v[l->n++] = ref(c); }
int32_t HzCertificates_GetCount(void *p) { Certs *c = is(p, T_CERTS); return c ? c->n : 0; }
void *HzCertificates_GetCertificate(void *p, int32_t i) { Certs *c = is(p, T_CERTS); return c && i >= 0 && i < c->n ? c->v[i] : NULL; }
void *HzCertificates_Free(void *p) { unref(is(p, T_CERTS)); return NULL; }
int32_t HzCertificate_GetDERSize(void *p) { Cert *c = is(p, T_CERT); return c ? (int32_t)c->der->n : 0; }
void *HzCertificate_GetDERData(void *p) { Cert *c = is(p, T_CERT); return c ? c->der->d : NULL; }
void *HzCertificate_Clone(void *p) { return ref(is(p, T_CERT)); }
void HzCertificate_Free(void *p) { unref(is(p, T_CERT)); }
bool HzCertificate_IsPinRequired(void *p) { Cert *c = is(p, T_CERT); return c && c->user && get(c->user, "pin"); }

// ---- broker state ----
typedef struct Session Session;
typedef struct Ent {
  Obj o; Server *srv; Sec *user, *item; char *id, *sessid, *cmdline, *launch_ctx; int desktop, protos[3], nprotos, pref_proto, layout, dpi, pref_dpi, multi,
  usb_start, usb_insert, fav, cstate; HzSize view, res, pref_res; StrList urls; Session *sess; struct Ent *next;
} Ent;
struct Session { Obj o; Server *srv; Ent *ent; char *id; int proto, state, prelaunch, activated, reason, width, height; Session *next; void *top; };
typedef struct { Obj o; Session *sess; int fullscreen, multimon; } Ctx;
typedef struct { Obj o; Server *srv; } Conn;
typedef struct { Obj o; Conn *conn; char *url, *msg; int code; Cert *cert; } CertErr;
typedef struct {
  Obj o; int type, type2fa, reauth, readonly, hide; char *user, *domain, *domains, *err, *disclaimer, *label2fa, *ulabel, *plabel, *anon, *anon_default, *auth_url; Certs *cards;
} Auth;
struct Server {
  Obj o; char *url, *host, *guid, *ws1, *err, *tried; Sec *sec, *user; int state, step, nsteps, sub, locked, reauth, anon, pending, nsess;
  int anon_enabled, as_current_user, card_sso, cards_only, true_sso, deleted; char steps[8][16]; Cert *cert; Certs *cards; Conn *wait;
  Obj *kept[E_LAST + 1][4]; int nkept[E_LAST + 1]; Ent *ents; Session *sessions; Kv *prefs; int nprefs; char *autoconnect; double next_due;
  Ent *last;  // the entitlement last asked to launch, which RetryLaunch launches again
  int logins, signins;  // sign-ins, and sign-ins with unlocks, so far: a timer set before the last one is void
};
enum { S_IDLE, S_CONNECTING, S_AUTH, S_LOGGED_IN, S_FAILED }; // a failed connection is over once the client disconnects or connects again

static void keep(Server *s, int code, Obj *hold) {
  if (code < 0 || code > E_LAST) { unref(hold); return; }
  LOCK; Obj **slot = &s->kept[code][s->nkept[code]++ % 4], *old = *slot; *slot = hold; UNLOCK; unref(old);  // payloads stay readable for the next 3 events of their kind
}
// Posts an event to target's handlers; hold is the object that keeps arg alive (its reference passes to the queue).
static void post(Server *s, void *target, int code, void *hold, void *arg) {
  Item *it = calloc(1, sizeof *it); double t = now(); if (s->next_due > t) t = s->next_due; it->due = s->next_due = t + delay_ms / 1000.0;
  it->target = ref(target); it->code = code; it->hold = hold; it->arg = arg; enqueue(it);
}
static void emit(Server *s, int code, void *hold, void *arg) { post(s, s, code, hold, arg); }
static void emit_msg(Server *s, int code, char *msg) { Blob *b = blob(msg, strlen(msg)); free(msg); emit(s, code, b, b->d); }
static const char *ent_name(Ent *e) { const char *n = get(e->item, "name"); return n ? n : e->id; }

// ---- authentication ----
static void auth_dtor(Obj *o) { Auth *a = (Auth *)o; char **f[] = { &a->user, &a->domain, &a->domains, &a->err, &a->disclaimer, &a->label2fa, &a->ulabel, &a->plabel, &a->anon, &a->anon_default, &a->auth_url };
  for (size_t i = 0; i < sizeof f / sizeof *f; i++) free(*f[i]); unref(a->cards); }
static const char *cur_step(Server *s) { return s->state == S_AUTH && s->step < s->nsteps ? s->steps[s->step] : ""; }
static void login_done(Server *s);
static void require(Server *s) {
  if (s->step >= s->nsteps) { login_done(s); return; }
  const char *st = s->steps[s->step]; Auth *a = mk(sizeof *a, T_AUTH, auth_dtor);
  a->type = s->sub ? s->sub : !strcmp(st, "disclaimer") ? A_DISCLAIMER : !strcmp(st, "securid") ? A_SECURID_PASSCODE : !strcmp(st, "smartcard") ? A_CERT_AUTH
          : !strcmp(st, "oauth") ? A_OAUTH_CODE : !strcmp(st, "anonymous") ? A_ANONYMOUS : A_PASSWORD;
  a->user = sdup(s->user ? s->user->name : s->tried); a->readonly = s->user != NULL; a->reauth = s->reauth; a->hide = flag(s->sec, "hide_domains", 0);
  a->err = s->err; s->err = NULL; a->disclaimer = sdup(get(s->sec, "disclaimer")); a->auth_url = sdup(get(s->sec, "auth_url"));
  a->type2fa = !strcmp(st, "securid") ? (same(get(s->sec, "securid_type"), "radius") ? 1 : 0) : -1;
  a->label2fa = sdup(get(s->sec, "passcode_title")); a->ulabel = sdup(get(s->sec, "username_label")); a->plabel = sdup(get(s->sec, "passcode_label"));
  char *doms = sdup(get(s->sec, "domains")), *anon = NULL; a->cards = ref(s->cards);
  for (int i = 0; i < nsecs; i++) { Sec *u = &secs[i]; if (!same(u->kind, "user") || !serves(u, s->host)) continue;
    const char *d = get(u, "domain"); if (!get(s->sec, "domains") && d && *d && !inlist(doms, d)) append(&doms, ",", d);
    if (flag(u, "anonymous", 0)) append(&anon, ",", u->name); }
  a->domains = doms; a->anon = anon; char b[256]; const char *p = anon; if (item(&p, b, sizeof b)) a->anon_default = sdup(b);
  const char *ud = s->user ? get(s->user, "domain") : NULL; p = doms; a->domain = sdup(ud ? ud : item(&p, b, sizeof b) ? b : NULL);
  say(3, "%s: authentication required, type %d", s->host, a->type); emit(s, E_AUTH_REQUIRED, a, a);
}
static void advance(Server *s) { s->sub = 0; s->step = s->reauth ? s->nsteps : s->step + 1; require(s); }
static void fail(Server *s, const char *msg) { set(&s->err, msg); emit_msg(s, E_AUTH_FAILED, strdup(msg)); require(s); }
static Ent *make_ent(Server *s, Sec *u, Sec *it, int desktop) {
  Ent *e = mk(sizeof *e, T_ENT, NULL); e->srv = s; e->user = u; e->item = it; e->id = it->name; e->desktop = desktop; e->fav = inlist(get(u, "favorites"), it->name);
  const char *p = get(it, "protocols"); char b[32]; if (!p) p = "blast";
  while (item(&p, b, sizeof b) && e->nprotos < 3) { int v = same(b, "pcoip") ? 1 : same(b, "blast") ? 2 : same(b, "rdp") ? 4 : 0; if (v) e->protos[e->nprotos++] = v; }
  e->layout = num(it, "layout", 0); e->next = s->ents; s->ents = e; return e;
}
static void signed_in(Server *s, int unlocked);
static void login_done(Server *s) {
  signed_in(s, s->reauth);
  if (s->reauth) { s->reauth = s->locked = 0; s->state = S_LOGGED_IN; emit(s, E_UNLOCKED, NULL, NULL); return; }
  s->state = S_LOGGED_IN; int have = 0;
  for (Ent *e = s->ents; e; e = e->next) have |= e->user == s->user;
  const char *l = s->user ? get(s->user, "entitlements") : NULL; char b[256]; Sec *it;
  while (!have && item(&l, b, sizeof b)) { if ((it = find("desktop", b))) make_ent(s, s->user, it, 1); else if ((it = find("app", b))) make_ent(s, s->user, it, 0); }
  say(3, "%s: logged in as %s", s->host, s->user ? s->user->name : "(nobody)");
  emit(s, E_LOGGED_IN, NULL, NULL); emit(s, E_LOADED, NULL, NULL);
}
static bool at_step(Server *s, const char *st, int sub) { if (strcmp(cur_step(s), st) || s->sub != sub) return false; emit(s, E_AUTHENTICATING, NULL, NULL); return true; }
bool HzServer_SubmitWindowsPassword(void *p, const char *user, const char *pwd, const char *domain) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && at_step(s, "password", 0)) { ok = true; set(&s->tried, user); Sec *u = user_for(s->host, user, "password"); const char *d = get(u, "domain");
    if (!u || (s->user && u != s->user) || strcmp(get(u, "password"), pwd ? pwd : "") || (domain && *domain && d && *d && !same(d, domain))) fail(s, "Unknown user name or bad password.");
    else { s->user = u; if (flag(u, "expired", 0)) { s->sub = A_PASSWORD_EXPIRED; set(&s->err, "Your password has expired and must be changed."); require(s); } else advance(s); } }
  UNLOCK; return ok;
}
bool HzServer_SubmitKioskWindowsPassword(void *p, const char *a, const char *pwd, const char *d) { return HzServer_SubmitWindowsPassword(p, a, pwd, d); }
bool HzServer_SubmitWindowsPasswordChange(void *p, const char *user, const char *old, const char *nw, const char *confirm) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && at_step(s, "password", A_PASSWORD_EXPIRED)) { ok = true; (void)user;
    if (strcmp(get(s->user, "password"), old ? old : "")) fail(s, "The old password is incorrect.");
    else if (!nw || !*nw || strcmp(nw, confirm ? confirm : "")) fail(s, "The new passwords do not match or are empty.");
    else if (!strcmp(nw, old)) fail(s, "The new password must differ from the old one.");
    else { put(s->user, "password", nw); put(s->user, "expired", "no"); say(3, "%s: password of %s changed", s->host, s->user->name); advance(s); } }
  UNLOCK; return ok;
}
bool HzServer_SubmitSecurIdPasscode(void *p, const char *user, const char *code) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && at_step(s, "securid", 0)) { ok = true; set(&s->tried, user); Sec *u = user_for(s->host, user, "passcode");
    if (!u || (s->user && u != s->user) || strcmp(get(u, "passcode"), code ? code : "")) fail(s, "Access denied.");
    else { s->user = u; const char *nt = get(u, "next_tokencode"); if (nt && *nt) { s->sub = A_SECURID_NEXT_TOKENCODE; require(s); } else advance(s); } }
  UNLOCK; return ok;
}
bool HzServer_SubmitSecurIdNextTokencode(void *p, const char *code) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && at_step(s, "securid", A_SECURID_NEXT_TOKENCODE)) { ok = true;
    if (strcmp(get(s->user, "next_tokencode"), code ? code : "")) { s->sub = 0; s->user = NULL; fail(s, "Access denied."); } else advance(s); }
  UNLOCK; return ok;
}
bool HzServer_SubmitAnonymousLogin(void *p, const char *account) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && at_step(s, "anonymous", 0)) { ok = true; Sec *u = user_for(s->host, account, NULL);
    if (!u || !flag(u, "anonymous", 0)) fail(s, "The anonymous account is not available."); else { s->user = u; s->anon = 1; advance(s); } }
  UNLOCK; return ok;
}
static bool card_auth(void *p, void *cert, const char *pin, int check_pin) {
  Server *s = is(p, T_SERVER); Cert *c = is(cert, T_CERT); bool ok = false; LOCK;
  if (s && at_step(s, "smartcard", 0)) { ok = true;
    if (!c || !c->user || !serves(c->user, s->host) || (s->user && c->user != s->user)) fail(s, "The certificate is not accepted.");
    else if (check_pin && strcmp(get(c->user, "pin") ? get(c->user, "pin") : "", pin ? pin : "")) fail(s, "The PIN is incorrect.");
    else { s->user = c->user; advance(s); } }
  UNLOCK; return ok;
}
// A submit without a certificate declines the smart card: the sign-in ends, as the client's cancel expects.
bool HzServer_SubmitSmartCardAuth(void *p, void *cert, const char *pin, const char *hint) { (void)hint; return cert ? card_auth(p, cert, pin, 1) : HzServer_Disconnect(p, 0); }
bool HzServer_SubmitCertificateAuth(void *p, void *cert) { return card_auth(p, cert, NULL, 0); }
static bool oauth(void *p, const char *key, const char *value) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && at_step(s, "oauth", 0)) { ok = true; Sec *found = NULL;
    for (int i = 0; i < nsecs && value && *value; i++) if (same(secs[i].kind, "user") && serves(&secs[i], s->host) && get(&secs[i], key) && !strcmp(get(&secs[i], key), value)) found = &secs[i];
    if (!found || (s->user && found != s->user)) fail(s, "The authorization was not accepted."); else { s->user = found; advance(s); } }
  UNLOCK; return ok;
}
bool HzServer_SubmitOAuthCode(void *p, const char *code, const char *tenant, const char *redirect) { (void)tenant; (void)redirect; return oauth(p, "oauth_code", code); }
bool HzServer_SubmitOAuthRefreshToken(void *p, const char *token, const char *tenant) { (void)tenant; return oauth(p, "oauth_token", token); }
bool HzServer_ContinueAuthentication(void *p) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK; if (s && !strcmp(cur_step(s), "disclaimer")) { ok = true; advance(s); } UNLOCK; return ok;
}
void HzServer_AuthenticationCanceled(void *p) { Server *s = is(p, T_SERVER); LOCK; if (s && s->state == S_AUTH) { s->step = s->sub = 0; s->user = NULL; } UNLOCK; }

// ---- servers: connection and certificates ----
static void server_dtor(Obj *o) {
  Server *s = (Server *)o; for (int i = 0; i <= E_LAST; i++) for (int j = 0; j < 4; j++) unref(s->kept[i][j]);
  for (Ent *e = s->ents, *n; e; e = n) { n = e->next; unref(e); } for (Session *x = s->sessions, *n; x; x = n) { n = x->next; unref(x); }
  for (int i = 0; i < s->nprefs; i++) { free(s->prefs[i].k); free(s->prefs[i].v); }
  free(s->prefs); free(s->url); free(s->host); free(s->guid); free(s->ws1); free(s->err); free(s->tried); free(s->autoconnect); unref(s->cert); unref(s->cards); unref(s->wait);
}
void *HzServer_Create(const char *url) {
  LOCK; load(); Server *s = mk(sizeof *s, T_SERVER, server_dtor); s->url = sdup(url ? url : "");
  const char *h = strstr(s->url, "://"); h = h ? h + 3 : s->url; s->host = strndup(h, strcspn(h, ":/?#"));
  s->sec = find("server", s->host); s->cert = cert_from(get(s->sec, "certificate_der"), NULL); s->cards = certs();
  unsigned char r[16]; FILE *f = fopen("/dev/urandom", "r"); if (!f || fread(r, 1, 16, f) != 16) for (int i = 0; i < 16; i++) r[i] = (unsigned char)rand(); if (f) fclose(f);
  s->guid = fmt("%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x", r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8], r[9], r[10], r[11], r[12], r[13], r[14], r[15]);
  const char *l = get(s->sec, "auth"); char b[16]; while (s->sec && s->nsteps < 8 && item(&l, b, sizeof b)) strcpy(s->steps[s->nsteps++], b);
  for (int i = 0; i < nsecs; i++) if (same(secs[i].kind, "user") && serves(&secs[i], s->host)) { Cert *c = cert_from(get(&secs[i], "smartcard_der"), &secs[i]); certs_add(s->cards, c); unref(c); }
  UNLOCK; say(3, "Server %s created (%s)", s->host, s->sec ? "known" : "unknown"); return s;
}
void HzServer_Free(void *p) { unref(is(p, T_SERVER)); }
void *HzServer_AddEventHandler(void *p, HzEventCb cb, void *ud) { return add_handler(is(p, T_SERVER), cb, ud); }
static void connected(Server *s) { s->state = S_AUTH; s->step = s->sub = 0; s->user = NULL; emit(s, E_CONNECTED, NULL, NULL); require(s); }
static void conn_dtor(Obj *o) { unref(((Conn *)o)->srv); }
static void certerr_dtor(Obj *o) { CertErr *c = (CertErr *)o; unref(c->conn); unref(c->cert); free(c->url); free(c->msg); }
bool HzServer_Connect(void *p) {
  Server *s = is(p, T_SERVER); if (!s) return false; LOCK;
  if (s->state != S_IDLE && s->state != S_FAILED) { UNLOCK; return false; }
  s->state = S_CONNECTING; emit(s, E_CONNECTING, NULL, NULL);
  const char *c = get(s->sec, "certificate"); int valid = !c || same(c, "valid"), selfsigned = same(c, "self-signed");
  say(3, "%s: connecting, certificate %s, client certificate mode %d", s->host, c ? c : "valid", cert_mode);
  if (!s->sec) { s->state = S_FAILED; emit_msg(s, E_CONNECTION_FAILED, fmt("Couldn't connect to the server %s: the host is unknown.", s->host)); }
  else if (valid || cert_mode == 3) connected(s);
  else if (cert_mode == 1) { s->state = S_FAILED; emit_msg(s, E_CONNECTION_FAILED, fmt("The certificate of %s is not trusted.", s->host)); }
  else {
    Conn *cn = mk(sizeof *cn, T_CONN, conn_dtor); cn->srv = ref(s); unref(s->wait); s->wait = ref(cn);
    CertErr *e = mk(sizeof *e, T_CERTERR, certerr_dtor); e->conn = cn; e->url = sdup(s->url); e->code = selfsigned ? 1 : 0; e->cert = ref(s->cert);
    e->msg = selfsigned ? fmt("The certificate of %s is self-signed.", s->host) : fmt("The certificate of %s is invalid.", s->host);
    emit(s, E_CERTIFICATE_ERROR, e, e);
  }
  UNLOCK; return true;
}
bool HzConnection_Proceed(void *p) {
  Conn *c = is(p, T_CONN); bool ok = false; LOCK; Server *s = c ? c->srv : NULL;
  if (s && s->wait == c && s->state == S_CONNECTING) { unref(s->wait); s->wait = NULL;
    if (same(get(s->sec, "certificate"), "self-signed")) { ok = true; connected(s); }
    else { s->state = S_FAILED; emit_msg(s, E_CONNECTION_FAILED, fmt("The certificate of %s is invalid; the connection can't go on.", s->host)); } }
  UNLOCK; return ok;
}
void *HzConnection_Clone(void *p) { return ref(is(p, T_CONN)); }
void HzConnection_Free(void *p) { unref(is(p, T_CONN)); }
void *HzCertificateError_Clone(void *p) { return ref(is(p, T_CERTERR)); }
void HzCertificateError_Free(void *p) { unref(is(p, T_CERTERR)); }
int32_t HzCertificateError_GetErrorCode(void *p) { CertErr *e = is(p, T_CERTERR); return e ? e->code : 0; }
const char *HzCertificateError_GetErrorMessage(void *p) { CertErr *e = is(p, T_CERTERR); return e ? e->msg : NULL; }
const char *HzCertificateError_GetUrl(void *p) { CertErr *e = is(p, T_CERTERR); return e ? e->url : NULL; }
void *HzCertificateError_GetConnection(void *p) { CertErr *e = is(p, T_CERTERR); return e ? e->conn : NULL; }
void *HzCertificateError_GetCertificates(void *p) { CertErr *e = is(p, T_CERTERR); Certs *l = certs(); if (e) certs_add(l, e->cert); return l; }
int32_t HzServer_GetCertificateState(void *p) { Server *s = is(p, T_SERVER); const char *c = s ? get(s->sec, "certificate") : "x"; return !c || same(c, "valid") ? 3 : 1; }
void *HzServer_GetCertificates(void *p) { Server *s = is(p, T_SERVER); Certs *l = certs(); if (s) certs_add(l, s->cert); return l; }

static void end_session(Session *x, int stays, const char *why);
bool HzServer_Disconnect(void *p, int32_t fullyLogout) {
  Server *s = is(p, T_SERVER); if (!s) return false; LOCK; int was = s->state;
  if (was == S_LOGGED_IN) emit(s, E_LOGGING_OUT, NULL, NULL);
  while (s->sessions) end_session(s->sessions, s->sessions->state == 1 || s->sessions->ent->sessid != NULL, "The client signed out of the server.");
  unref(s->wait); s->wait = NULL; s->state = S_IDLE; s->step = s->sub = s->locked = s->reauth = s->anon = s->pending = 0; s->user = NULL; set(&s->err, NULL); set(&s->tried, NULL);
  if (was != S_IDLE) emit(s, E_LOGGED_OUT, NULL, NULL);
  UNLOCK; say(3, "%s: disconnected%s", s->host, fullyLogout ? " and logged out" : ""); return true;
}
void HzServer_LockSSO(void *p) { Server *s = is(p, T_SERVER); LOCK; if (s && s->state == S_LOGGED_IN && !s->locked) { s->locked = 1; emit(s, E_LOCKED, NULL, NULL); } UNLOCK; }
bool HzServer_UnlockSSO(void *p) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && s->state == S_LOGGED_IN && s->locked) { ok = true; s->reauth = 1; s->state = S_AUTH; s->sub = 0;
    for (s->step = 0; s->step < s->nsteps - 1 && !strcmp(s->steps[s->step], "disclaimer"); s->step++) {}
    require(s); }
  UNLOCK; return ok;
}

// ---- sign-in status, shortcuts and file associations: each finishes at once for a signed-in user ----
enum { E_GET_AUTH_STATUS_DONE = 15, E_SHORTCUTS_INSTALLED = 36, E_SHORTCUTS_UNINSTALLED, E_ASSOCIATIONS_REGISTERED = 46, E_ASSOCIATIONS_UNREGISTERED };
void HzServer_RequestGetAuthStatus(void *p) {
  Server *s = is(p, T_SERVER); if (!s) return; LOCK;
  say(3, "%s: sign-in status: %s", s->host, s->state != S_LOGGED_IN ? "signed out" : s->locked ? "locked" : "signed in");
  if (s->state == S_LOGGED_IN) emit(s, E_GET_AUTH_STATUS_DONE, NULL, NULL); UNLOCK;
}
bool HzServer_IsShortcutsConfigured(void *p) { Server *s = is(p, T_SERVER); return s && s->state == S_LOGGED_IN && flag(s->sec, "shortcuts", 0); }
static void *user_op(void *p, const char *what, int code) {
  Server *s = is(p, T_SERVER); if (!s) return NULL; LOCK;
  if (s->state == S_LOGGED_IN) { char *ids = NULL;
    for (Ent *e = s->ents; e; e = e->next) if (e->user == s->user) append(&ids, ", ", e->id);
    say(3, "%s: %s for %s: %s", s->host, what, s->user->name, ids ? ids : "(none)"); free(ids); emit(s, code, NULL, NULL); }
  UNLOCK; return NULL;
}
void *HzServer_InstallShortcuts(void *p, int32_t sub) { return user_op(p, "shortcuts installed", E_SHORTCUTS_INSTALLED); }
void *HzServer_InstallShortcutsAsync(void *p, int32_t sub) { return user_op(p, "shortcuts installed", E_SHORTCUTS_INSTALLED); }
void *HzServer_UninstallShortcuts(void *p) { return user_op(p, "shortcuts removed", E_SHORTCUTS_UNINSTALLED); }
void *HzServer_UninstallShortcutsAsync(void *p) { return user_op(p, "shortcuts removed", E_SHORTCUTS_UNINSTALLED); }
void HzServer_RegisterAppAssociations(void *p) { user_op(p, "file associations registered", E_ASSOCIATIONS_REGISTERED); }
void HzServer_RegisterAppAssociationsAsync(void *p) { user_op(p, "file associations registered", E_ASSOCIATIONS_REGISTERED); }
void HzServer_UnregisterAppAssociations(void *p) { user_op(p, "file associations unregistered", E_ASSOCIATIONS_UNREGISTERED); }
void HzServer_UnregisterAppAssociationsAsync(void *p) { user_op(p, "file associations unregistered", E_ASSOCIATIONS_UNREGISTERED); }

// ---- servers: state kept and returned ----
const char *HzServer_GetUrl(void *p) { Server *s = is(p, T_SERVER); return s ? s->url : NULL; }
const char *HzServer_GetEffectiveUrl(void *p) { Server *s = is(p, T_SERVER); return s ? s->url : NULL; }
const char *HzServer_GetGuid(void *p) { Server *s = is(p, T_SERVER); return s ? s->guid : NULL; }
void HzServer_SetGuid(void *p, const char *g) { Server *s = is(p, T_SERVER); LOCK; if (s && g && *g) set(&s->guid, g); UNLOCK; }
bool HzServer_IsLoggedIn(void *p) { Server *s = is(p, T_SERVER); return s && s->state == S_LOGGED_IN; }
bool HzServer_IsAnonymousAuthenticated(void *p) { Server *s = is(p, T_SERVER); return s && s->state == S_LOGGED_IN && s->anon; }
const char *HzServer_GetSignedInUserName(void *p) { Server *s = is(p, T_SERVER); return s && s->state == S_LOGGED_IN && s->user ? s->user->name : NULL; }
const char *HzServer_GetSignedInUser(void *p) {
  static __thread char b[512]; Server *s = is(p, T_SERVER); if (!s || s->state != S_LOGGED_IN || !s->user) return NULL; const char *d = get(s->user, "domain");
  snprintf(b, sizeof b, "%s%s%s", d && *d ? d : "", d && *d ? "\\" : "", s->user->name); return b;
}
bool HzServer_IsHideServerInfo(void *p) { Server *s = is(p, T_SERVER); return s && flag(s->sec, "hide_server_info", 0); }
#define PAIR(T, SET, GET, F) void HzServer_##SET(void *p, T v) { Server *s = is(p, T_SERVER); if (s) s->F = v; } bool HzServer_##GET(void *p) { Server *s = is(p, T_SERVER); return s && s->F; }
PAIR(int32_t, SetAnonymousLoginEnabled, GetAnonymousLoginEnabled, anon_enabled)
PAIR(int32_t, SetLogInAsCurrentUserEnabled, IsLogInAsCurrentUserEnabled, as_current_user)
PAIR(int32_t, SetEnableSmartCardSSO, GetEnableSmartCardSSO, card_sso)
PAIR(int32_t, SetListSmartCardCertsOnly, GetListSmartCardCertsOnly, cards_only)
PAIR(int32_t, SetTrueSSOUnlockEnabled, GetTrueSSOUnlockEnabled, true_sso)
PAIR(int32_t, SetIsDeleteServer, GetIsDeleteServer, deleted)
void HzServer_SetWorkspaceOneHostname(void *p, const char *h) { Server *s = is(p, T_SERVER); LOCK; if (s) set(&s->ws1, h); UNLOCK; }
const char *HzServer_GetWorkspaceOneHostname(void *p) { Server *s = is(p, T_SERVER); return s ? s->ws1 : NULL; }
void HzServer_SetUserPreference(void *p, const char *k, const char *v) {
  Server *s = is(p, T_SERVER); if (!s || !k) return; LOCK; int i = 0; while (i < s->nprefs && strcmp(s->prefs[i].k, k)) i++;
  if (i == s->nprefs) { s->prefs = realloc(s->prefs, (i + 1) * sizeof(Kv)); s->prefs[s->nprefs++] = (Kv){ strdup(k), NULL }; } set(&s->prefs[i].v, v); UNLOCK;
}
const char *HzServer_GetUserPreference(void *p, const char *k) {
  Server *s = is(p, T_SERVER); const char *v = NULL; LOCK; for (int i = 0; s && k && i < s->nprefs; i++) if (!strcmp(s->prefs[i].k, k)) v = s->prefs[i].v; UNLOCK; return v;
}
bool HzServer_IsAutoConnectTo(void *p, const char *id) { Server *s = is(p, T_SERVER); LOCK; bool r = s && inlist(s->autoconnect, id); UNLOCK; return r; }
void HzServer_SetAutoConnectTo(void *p, const char *id, int32_t on) {
  Server *s = is(p, T_SERVER); if (!s || !id) return; LOCK; char *n = NULL, b[256]; const char *l = s->autoconnect;
  while (item(&l, b, sizeof b)) if (!same(b, id)) append(&n, ",", b);
  if (on) append(&n, ",", id); free(s->autoconnect); s->autoconnect = n; UNLOCK;
}

// ---- entitlements ----
static Ent *lookup(Server *s, const char *idOrName, const char *pattern) {
  for (Ent *e = s->ents; e; e = e->next) if (e->user == s->user && s->state == S_LOGGED_IN &&
      ((idOrName && (same(e->id, idOrName) || same(ent_name(e), idOrName))) || (pattern && *pattern && !fnmatch(pattern, ent_name(e), FNM_CASEFOLD)))) return e;
  return NULL;
}
void *HzServer_CreateEntitlements(void *p) {
  Server *s = is(p, T_SERVER); void *l = NULL; LOCK;
  for (Ent *e = s ? s->ents : NULL; e; e = e->next) if (s->state == S_LOGGED_IN && e->user == s->user) l = HzList_Append(l, ref(e));
  UNLOCK; return l;
}
void *HzServer_LookupEntitlement(void *p, const char *id) { Server *s = is(p, T_SERVER); LOCK; Ent *e = s ? ref(lookup(s, id, NULL)) : NULL; UNLOCK; return e; }
void *HzServer_LookupEntitlementwithPattern(void *p, const char *id, const char *pat) { Server *s = is(p, T_SERVER); LOCK; Ent *e = s ? ref(lookup(s, id, pat)) : NULL; UNLOCK; return e; }
void HzServer_RefreshLaunchItemList(void *p) { Server *s = is(p, T_SERVER); LOCK; if (s && s->state == S_LOGGED_IN) emit(s, E_LOADED, NULL, NULL); UNLOCK; }
void HzServer_DownloadAllIcons(void *p) { Server *s = is(p, T_SERVER); LOCK; if (s && s->state == S_LOGGED_IN) emit(s, E_ALL_ICONS_READY, NULL, NULL); UNLOCK; }
// Favourites are kept per user, as folders are: each change is written back to the user's data, which the next sign-in reads.
static void save_favorites(Server *s, Sec *u) {
  char *l = NULL; for (Ent *e = s->ents; u && e; e = e->next) if (e->user == u && e->fav) append(&l, ", ", e->id);
  if (u) put(u, "favorites", l ? l : ""); free(l);
}
void *HzServer_GetFavoriteList(void *p) {
  Server *s = is(p, T_SERVER); StrList *l = HzStringList_Create(); LOCK;
  for (Ent *e = s ? s->ents : NULL; e; e = e->next) if (e->user == s->user && e->fav) HzStringList_Append(l, e->id); UNLOCK; return l;
}
void *HzServer_SetFavoriteList(void *p, void *list) {
  Server *s = is(p, T_SERVER); StrList *l = list; LOCK;
  for (Ent *e = s ? s->ents : NULL; e; e = e->next) if (e->user == s->user) { e->fav = 0; for (int i = 0; l && i < l->n; i++) e->fav |= same(l->v[i], e->id); }
  if (s) save_favorites(s, s->user);
  UNLOCK; return NULL;
}
#define ENT(ret, name, dflt, expr) ret HzEntitlement_##name(void *p) { Ent *e = is(p, T_ENT); if (!e) return dflt; LOCK; ret r = (expr); UNLOCK; return r; }
#define ENTSET(T, name, field) void HzEntitlement_##name(void *p, T v) { Ent *e = is(p, T_ENT); if (e) { LOCK; e->field = v; UNLOCK; } }
void *HzEntitlement_Clone(void *p) { return ref(is(p, T_ENT)); }
void HzEntitlement_Free(void *p) { unref(is(p, T_ENT)); }
void HzEntitlement_FreeList(void *l) { free_list(l); }
ENT(const char *, GetId, NULL, e->id)
ENT(const char *, GetName, NULL, ent_name(e))
ENT(const char *, GetOriginId, NULL, e->id)
ENT(const char *, GetSessionId, NULL, e->sessid)
ENT(int32_t, GetConnectionState, 0, e->cstate)
ENT(bool, CanLogoff, false, flag(e->item, "can_logoff", 1))
ENT(bool, CanReset, false, flag(e->item, "can_reset", 0))
ENT(bool, CanRestart, false, flag(e->item, "can_restart", 0) && e->desktop)
ENT(bool, CanPreLaunch, false, flag(e->item, "prelaunch", 0))
ENT(bool, IsDesktop, false, e->desktop)
ENT(bool, IsApplication, false, !e->desktop)
ENT(bool, IsCollaboration, false, flag(e->item, "collaboration", 0))
ENT(bool, HasRemotableAssests, false, flag(e->item, "remotable_assets", 0))
ENT(bool, IsFavorite, false, e->fav)
ENT(bool, IsMultiLaunchMode, false, e->multi)
ENT(int32_t, GetAppMultiSessionMode, 0, num(e->item, "multi_session_mode", 0))
ENT(int32_t, GetDefaultProtocol, 0, e->nprotos ? e->protos[0] : 0)
ENT(int32_t, GetPreferreddProtocol, 0, e->pref_proto ? e->pref_proto : e->nprotos ? e->protos[0] : 0)
ENT(int32_t, GetDesktopLayout, 0, e->layout)
ENT(int32_t, GetPreferredDesktopLayout, 0, e->layout)
ENT(int32_t, GetRemoteSystemDPI, 0, e->dpi)
ENT(int32_t, GetPreferredRemoteSystemDPI, 0, e->pref_dpi)
ENT(HzSize, GetViewSize, (HzSize){ 0 }, e->view)
ENT(HzSize, GetRemoteResolution, (HzSize){ 0 }, e->res)
ENT(HzSize, GetPreferredRemoteResolution, (HzSize){ 0 }, e->pref_res)
ENT(bool, GetAutoConnectUsbOnStartup, false, e->usb_start)
ENT(bool, GetAutoConnectUsbOnInsert, false, e->usb_insert)
ENTSET(int32_t, SetPreferredProtocol, pref_proto)
ENTSET(int32_t, SetDesktopLayout, layout)
ENTSET(int32_t, SetRemoteSystemDPI, dpi)
ENTSET(int32_t, SetPreferredRemoteSystemDPI, pref_dpi)
ENTSET(HzSize, SetViewSize, view)
ENTSET(HzSize, SetRemoteResolution, res)
ENTSET(HzSize, SetPreferredRemoteResolution, pref_res)
ENTSET(int32_t, SetMultiLaunchMode, multi)
ENTSET(int32_t, SetAutoConnectUsbOnStartup, usb_start)
ENTSET(int32_t, SetAutoConnectUsbOnInsert, usb_insert)
void HzEntitlement_SetFavorite(void *p, int32_t v) { Ent *e = is(p, T_ENT); if (e) { LOCK; e->fav = v; save_favorites(e->srv, e->user); UNLOCK; } }
int32_t HzEntitlement_GetSupportedProtocols(void *p, void *buf, int32_t size) {
  Ent *e = is(p, T_ENT); int n = 0; for (; e && buf && n < e->nprotos && n < size; n++) ((int32_t *)buf)[n] = e->protos[n]; return n;
}
void HzEntitlement_SetAppCommandLine(void *p, const char *c) { Ent *e = is(p, T_ENT); LOCK; if (e) set(&e->cmdline, c); UNLOCK; }
void HzEntitlement_SetLaunchContext(void *p, const char *c) { Ent *e = is(p, T_ENT); LOCK; if (e) set(&e->launch_ctx, c); UNLOCK; }
void HzEntitlement_AddRedirectUrl(void *p, const char *u) { Ent *e = is(p, T_ENT); LOCK; if (e) HzStringList_Append(&e->urls, u); UNLOCK; }
void HzEntitlement_ClearRedirectUrls(void *p) { Ent *e = is(p, T_ENT); LOCK; if (e) { for (int i = 0; i < e->urls.n; i++) free(e->urls.v[i]); e->urls.n = 0; } UNLOCK; }
void *HzEntitlement_GetRedirectUrls(void *p) { Ent *e = is(p, T_ENT); StrList *l = HzStringList_Create(); LOCK; for (int i = 0; e && i < e->urls.n; i++) HzStringList_Append(l, e->urls.v[i]); UNLOCK; return l; }

// ---- engine payloads with UTF-16 text, and protocol switching ----
enum { E_IDLE_WARNING = 20, E_IDLE_TIMEOUT, E_BROKER_WARNING = 34, E_BROKER_TIMEOUT, E_SWITCH_PROTOCOL = 51 };
#pragma pack(push, 4)
typedef struct { uint16_t *id; int32_t protocol; } SwitchInfo;           // Launch_SwitchProtocol
typedef struct { int32_t seconds; uint16_t *message; } TimeoutWarning;  // BrokerSessionTimeoutWarning
#pragma pack(pop)
// A blob holding a payload of head bytes, then text as UTF-16 (from UTF-8), which *text is set to.
static Blob *utf16_blob(size_t head, const char *s, uint16_t **text) {
  Blob *b = blob(NULL, head + 8 + (strlen(s) + 1) * 2); uint16_t *w = *text = (uint16_t *)(b->d + ((head + 7) & ~(size_t)7));
  for (const unsigned char *c = (const unsigned char *)s; *c; ) {
    unsigned v = *c++; int more = v >= 0xE0 ? 2 : v >= 0xC0 ? 1 : 0; v &= more == 2 ? 0x0F : more ? 0x1F : 0x7F;
    while (more-- > 0 && (*c & 0xC0) == 0x80) v = v << 6 | (*c++ & 0x3F);
    *w++ = (uint16_t)v; }
  *w = 0; return b;
}
// The protocol a launch asks for: the preferred one where the entitlement offers it, else its first.
static int wanted_protocol(Ent *e) { int p = e->nprotos ? e->protos[0] : 2; for (int i = 0; i < e->nprotos; i++) if (e->protos[i] == e->pref_proto) p = e->pref_proto; return p; }
// A session keeps the protocol it opened in: a launch in another asks the client to switch (reconnect as it is, or log off and reconnect).
static Session *switch_protocol(Server *s, Ent *e, Session *x) {
  uint16_t *id; Blob *b = utf16_blob(sizeof(SwitchInfo), e->id, &id); SwitchInfo *i = (SwitchInfo *)b->d; i->id = id; i->protocol = x->proto;
  say(3, "%s: session %s of %s is open in protocol %d, not %d", s->host, x->id, e->id, x->proto, wanted_protocol(e));
  emit(s, E_SWITCH_PROTOCOL, b, b->d); return x;
}

// ---- launch and sessions ----
static void session_dtor(Obj *o) { Session *x = (Session *)o; unref(x->ent); free(x->id); }
// Raises the session's top window, which the engine draws into (on X11, where there is a display), so it comes back from behind or minimised,
// and asks the window manager to make it the active window (_NET_ACTIVE_WINDOW, as a pager does), so the keyboard goes to the session.
static void raise_top(void *w) {
  void *x = w ? dlopen("libX11.so.6", RTLD_LAZY) : NULL, *d; if (!x) return;
  void *(*open)(const char *) = dlsym(x, "XOpenDisplay"); int (*map)(void *, unsigned long) = dlsym(x, "XMapRaised"), (*done)(void *) = dlsym(x, "XCloseDisplay");
  unsigned long (*atom)(void *, const char *, int) = dlsym(x, "XInternAtom"), (*root)(void *) = dlsym(x, "XDefaultRootWindow");
  int (*send)(void *, unsigned long, int, long, void *) = dlsym(x, "XSendEvent");
  if (open && map && done && atom && root && send && (d = open(NULL))) {
    struct { int type; unsigned long serial; int send_event; void *display; unsigned long window, message_type; int format; long l[5], pad[19]; } ev =
      { 33, 0, 1, d, (unsigned long)w, atom(d, "_NET_ACTIVE_WINDOW", 0), 32, { 2 } };  // a ClientMessage: source 2, no time
    map(d, (unsigned long)w); send(d, root(d), 0, (1L << 19) | (1L << 20), &ev); done(d); }  // SubstructureNotify|RedirectMask
  dlclose(x);
}
static Session *launch(Server *s, Ent *e, int prelaunch) {
  emit(s, E_LAUNCHING, ref(e), e);
  const char *err = get(e->item, "launch_error");
  if (err && *err) { emit_msg(s, prelaunch ? E_PRELAUNCH_FAILED : E_LAUNCH_FAILED, fmt("%s: %s", ent_name(e), err)); return NULL; }
  Session *x = e->sess;
  if (x && x->proto != wanted_protocol(e)) return switch_protocol(s, e, x);
  if (x && x->state == 1) {  // already connected: the launch ends there and the session is shown again
    say(3, "%s: session %s of %s is connected already", s->host, x->id, e->id);
    post(s, x, E_SESSION_CONNECTED, NULL, NULL); emit(s, E_SESSION_CONNECTED, NULL, NULL); emit(s, E_LAUNCH_DONE, NULL, NULL);
    later(s->next_due, raise_top, x->top); return x; }  // raised once the client has shown its main window for the launch
  if (!x) {
    x = mk(sizeof *x, T_SESSION, session_dtor); x->srv = s; x->ent = ref(e); x->id = e->sessid ? sdup(e->sessid) : fmt("%s-%d", e->id, ++s->nsess);
    x->next = s->sessions; s->sessions = x; e->sess = x; x->prelaunch = prelaunch;
    x->proto = e->nprotos ? e->protos[0] : 2; for (int i = 0; i < e->nprotos; i++) if (e->protos[i] == e->pref_proto) x->proto = e->pref_proto;
  }
  s->pending = 1; say(3, "%s: session %s of %s ready to connect", s->host, x->id, e->id);
  emit(s, E_SESSION_READY, ref(x), x); return x;
}
static bool start(void *p, void *ent, int prelaunch) {
  Server *s = is(p, T_SERVER); Ent *e = is(ent, T_ENT); bool ok = false; LOCK;
  if (s && e && e->srv == s && s->state == S_LOGGED_IN && !s->locked && e->user == s->user) {
    if (prelaunch && !flag(e->item, "prelaunch", 0)) emit_msg(s, E_PRELAUNCH_FAILED, fmt("%s can't be pre-launched.", ent_name(e)));
    else ok = launch(s, e, prelaunch) != NULL; }
  UNLOCK; return ok;
}
bool HzServer_Launch(void *p, void *e) { Server *s = is(p, T_SERVER); if (s && is(e, T_ENT)) s->last = e; return start(p, e, 0); }
void HzServer_RetryLaunch(void *p) { Server *s = is(p, T_SERVER); if (s && s->last) start(p, s->last, 0); }
bool HzServer_PreLaunch(void *p, void *e) { return start(p, e, 1); }
bool HzServer_HasPendingLaunch(void *p) { Server *s = is(p, T_SERVER); return s && s->pending; }
void HzServer_CancelLaunchItemConnect(void *p) {
  Server *s = is(p, T_SERVER); if (!s) return; LOCK; s->pending = 0;
  for (Session *x = s->sessions, *n; x; x = n) { n = x->next; if (x->state == 0) end_session(x, x->ent->sessid != NULL, "The launch was cancelled."); } UNLOCK;
}
// Ends a session: it stays on the broker (disconnected, can be reconnected) or is gone (logged off, reset, restarted).
static void end_session(Session *x, int stays, const char *why) {
  Server *s = x->srv; Ent *e = x->ent;
  if (x->state == 1) { Blob *b = blob(why, strlen(why)); post(s, x, E_SESSION_DISCONNECTED, b, b->d); }  // args: the UTF-8 reason, read during the callback
  if (x->state != 2) { x->state = 2; emit(s, E_SESSION_ENDED, ref(x), x); }
  for (Session **q = &s->sessions; *q; q = &(*q)->next) if (*q == x) { *q = x->next; unref(x); break; }
  if (e->sess == x) e->sess = NULL;
  if (stays) { e->cstate = 1; if (!e->sessid) e->sessid = sdup(x->id); } else { e->cstate = 0; set(&e->sessid, NULL); }
  if (!s->sessions) s->pending = 0;
}
void *HzSession_Clone(void *p) { return ref(is(p, T_SESSION)); }
void HzSession_Free(void *p) { unref(is(p, T_SESSION)); }
void HzSession_FreeList(void *l) { free_list(l); }
void *HzSession_AddEventHandler(void *p, HzEventCb cb, void *ud) { return add_handler(is(p, T_SESSION), cb, ud); }
static Session *sess_of(void *p) { Ctx *c = is(p, T_CTX); return c ? c->sess : is(p, T_SESSION); }
#define SESS(ret, name, dflt, expr) ret HzSession_##name(void *p) { Session *x = sess_of(p); if (!x) return dflt; LOCK; ret r = (expr); UNLOCK; return r; }
SESS(int32_t, GetProtocol, 0, x->proto)
SESS(const char *, GetId, NULL, x->id)
SESS(const char *, GetName, NULL, ent_name(x->ent))
SESS(const char *, GetOriginId, NULL, x->ent->id)
SESS(int32_t, GetLogoffAfterDisconnectMins, 0, num(x->ent->item, "logoff_after_disconnect_mins", 0))
SESS(bool, IsForeverSession, false, flag(x->ent->item, "forever_session", 0))
SESS(bool, IsMultiLaunchMode, false, x->ent->multi)
SESS(bool, CanReset, false, flag(x->ent->item, "can_reset", 0))
SESS(bool, CanRestart, false, flag(x->ent->item, "can_restart", 0) && x->ent->desktop)
SESS(bool, IsDesktop, false, x->ent->desktop)
SESS(bool, IsApplication, false, !x->ent->desktop)
SESS(bool, IsCollaboration, false, flag(x->ent->item, "collaboration", 0))
SESS(bool, IsActivated, false, x->activated)
SESS(bool, InPrelaunchMode, false, x->prelaunch)
SESS(int32_t, GetDisconnectedReason, 0, x->reason)
void HzSession_SetActivated(void *p, int32_t v) { Session *x = sess_of(p); if (x) x->activated = v; }
void HzRemoteContext_SetTopWindow(void *p, void *w) { Session *x = sess_of(p); if (x) x->top = w; }
static void ctx_connected(void *ctx);
bool HzSession_Connect(void *p, void *ctx, int32_t w, int32_t h) {
  Session *x = is(p, T_SESSION); bool ok = false; LOCK;
  if (x && x->state == 0 && x->srv->state == S_LOGGED_IN) { Server *s = x->srv; ok = true; x->state = 1; x->width = w; x->height = h; x->prelaunch = 0; s->pending = 0;
    x->ent->cstate = 2; set(&x->ent->sessid, x->id);
    post(s, x, E_SESSION_CONNECTING, NULL, NULL); post(s, x, E_SESSION_LOADING, NULL, NULL); post(s, x, E_SESSION_CONNECTED, NULL, NULL);
    emit(s, E_SESSION_CONNECTED, NULL, NULL); emit(s, E_LAUNCH_DONE, NULL, NULL); say(3, "%s: session %s connected at %dx%d", s->host, x->id, w, h); ctx_connected(ctx); }
  UNLOCK; return ok;
}
void HzSession_Disconnect(void *p) { Session *x = sess_of(p); LOCK; if (x && x->state != 2) end_session(x, x->state == 1 || x->ent->sessid != NULL, "The session was disconnected."); UNLOCK; }
// Log off, reset and restart end the session for good when the data allows it; a refusal comes back as Error_Warning (60).
static bool end_for_good(Server *s, Ent *e, const char *what, const char *key, int dflt) {
  if (!flag(e->item, key, dflt) || (!strcmp(key, "can_restart") && !e->desktop)) { emit_msg(s, E_ERROR_WARNING, fmt("%s of %s is not allowed.", what, ent_name(e))); return false; }
  if (e->sess) { char *why = fmt("The session ended: %s.", what); end_session(e->sess, 0, why); free(why); } else { e->cstate = 0; set(&e->sessid, NULL); }
  say(3, "%s: %s of %s", s->host, what, e->id); emit(s, E_LOADED, NULL, NULL); return true;
}
static void sess_op(void *p, const char *what, const char *key, int dflt) { Session *x = sess_of(p); LOCK; if (x && x->state != 2) end_for_good(x->srv, x->ent, what, key, dflt); UNLOCK; }
void HzSession_Logoff(void *p) { sess_op(p, "Log off", "can_logoff", 1); }
void HzSession_Reset(void *p) { sess_op(p, "Reset", "can_reset", 0); }
void HzSession_Restart(void *p) { sess_op(p, "Restart", "can_restart", 0); }
void HzRemoteContext_SendCAD(void *p) { Session *x = sess_of(p); if (x) say(3, "%s: Ctrl+Alt+Del sent to session %s", x->srv->host, x->id); }
static bool srv_op(void *p, const char *id, const char *what, const char *key, int dflt, int need_session, int desktop) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK; Ent *e = s ? lookup(s, id, NULL) : NULL;
  if (e && (desktop < 0 || e->desktop == desktop) && (!need_session || e->sess || e->sessid)) ok = end_for_good(s, e, what, key, dflt);
  UNLOCK; return ok;
}
bool HzServer_LogoffDesktop(void *p, const char *id) { return srv_op(p, id, "Log off", "can_logoff", 1, 1, -1); }
bool HzServer_ResetDesktop(void *p, const char *id) { return srv_op(p, id, "Reset", "can_reset", 0, 0, 1); }
bool HzServer_RestartDesktop(void *p, const char *id) { return srv_op(p, id, "Restart", "can_restart", 0, 0, 1); }
bool HzServer_ResetAppSession(void *p, const char *id) { return srv_op(p, id, "Reset", "can_reset", 0, 1, 0); }
bool HzServer_LogoffDesktopAndReconnect(void *p, const char *id) {
  Server *s = is(p, T_SERVER); LOCK; bool ok = srv_op(p, id, "Log off", "can_logoff", 1, 1, -1); Ent *e = ok ? lookup(s, id, NULL) : NULL; if (e) launch(s, e, 0); UNLOCK; return ok;
}

// ---- remote context: no display; it answers from the session and its entitlement ----
static void ctx_dtor(Obj *o) { unref(((Ctx *)o)->sess); }
void *HzSession_CreateRemoteContext(void *p) { Session *x = is(p, T_SESSION); if (!x) return NULL; Ctx *c = mk(sizeof *c, T_CTX, ctx_dtor); c->sess = ref(x); return c; }
void HzRemoteContext_Free(void *p) { unref(is(p, T_CTX)); }
void *HzRemoteContext_AddEventHandler(void *p, HzEventCb cb, void *ud) { return add_handler(is(p, T_CTX), cb, ud); }
HzSize HzRemoteContext_GetInitialViewSize(void *p) {
  Session *x = sess_of(p); HzSize z = { 1024, 768 }; if (!x) return z; LOCK; Ent *e = x->ent;
  if (x->width > 0) z = (HzSize){ x->width, x->height }; else if (e->view.width > 0) z = e->view; else if (e->res.width > 0) z = e->res; UNLOCK; return z;
}
int32_t HzRemoteContext_GetDesktopLayout(void *p) { Session *x = sess_of(p); return x ? x->ent->layout : 0; }
void HzRemoteContext_SetDesktopLayout(void *p, int32_t v) { Session *x = sess_of(p); if (x) x->ent->layout = v; }
bool HzRemoteContext_HasRemotableContent(void *p) { Session *x = sess_of(p); return x && x->state == 1 && flag(x->ent->item, "remotable_assets", 0); }
#define KEPT(SET, GET, F) void HzRemoteContext_##SET(void *p, int32_t v) { Ctx *c = is(p, T_CTX); if (c) c->F = v; } bool HzRemoteContext_##GET(void *p) { Ctx *c = is(p, T_CTX); return c && c->F; }
KEPT(SetFullscreen, IsFullscreen, fullscreen)
KEPT(SetMultimon, IsMultimon, multimon)
bool HzRemoteContext_IsScreenCaptureEnabled(void *p) { Session *x = sess_of(p); return x && x->state == 1 && flag(x->ent->item, "screen_capture", 0); }
void HzRemoteContext_SendScreenCapture(void *p) { Session *x = sess_of(p); if (x) say(3, "%s: screen of session %s captured", x->srv->host, x->id); }
void HzRemoteContext_SendScreenCaptureWithRect(void *p, int32_t l, int32_t t, int32_t w, int32_t h) {
  Session *x = sess_of(p); if (x) say(3, "%s: screen of session %s captured at %d,%d %dx%d", x->srv->host, x->id, l, t, w, h); }
// A data list of events, "<ms> <event> [<values>]" comma-separated: each known one is handed to post with its due time, the
// numbers its kind takes (s three, p two, f i q r w one) and the text after them.
typedef struct { const char *name; int code; char kind; } Ev;
static void schedule(const char *l, const Ev *evs, size_t n, double at, void *to, const char *who, void (*post)(void *, double, const Ev *, const double *, const char *)) {
  char b[512];
  while (item(&l, b, sizeof b)) {
    int ms = 0, off = (int)strlen(b); size_t k = 0; char name[32] = ""; double v[3] = { 0 }; sscanf(b, "%d %31s %n", &ms, name, &off);
    while (k < n && strcmp(evs[k].name, name)) k++;
    char c = k < n ? evs[k].kind : 0, *q = b + off; int nv = c == 's' ? 3 : c == 'p' ? 2 : c && strchr("fiqrw", c) ? 1 : 0;
    for (int i = 0; i < nv; i++) v[i] = strtod(q, &q);
    if (k < n) post(to, at + ms / 1000.0, &evs[k], v, trim(q)); else say(4, "%s: no event '%s'", who, name);
  }
}
// The remote-context events the data can name, with their payload: i an int, q a network quality state, s a sign-in window request.
static const Ev ctx_events[] = {
  { "visibility", 28, 'i' }, { "reconnecting", 29, 0 }, { "reconnected", 30, 0 }, { "file_copy", 41, 'i' }, { "file_copy_error", 42, 0 },
  { "drag_drop", 43, 'i' }, { "drag_drop_error", 44, 0 }, { "folder_redirection", 45, 'i' }, { "geolocation", 49, 0 }, { "app_sign_in", 73, 's' },
  { "grab", 76, 'i' }, { "network_quality", 83, 'q' }, { "screen_capture_ready", 84, 'i' }, { "network_recovered", 105, 0 }, { "network_lost", 106, 0 },
  { "fido2", 0, 'f' } };
// Runs before the loop delivers a context event: one whose session has ended meanwhile is dropped.
static void ctx_live(void *p) { Item *it = p; LOCK; int live = ((Ctx *)it->target)->sess->state == 1; UNLOCK; if (!live) { unref(it->hold); unref(it->target); it->target = NULL; } }
static void fido2_request(Ctx *c, double due, int touch_ms);
// A context event at its due time, holding what its argument lies in; the loop sends it if the session still lives.
static Item *ctx_item(Ctx *c, double due, int code, Obj *hold, void *arg) {
  Item *it = calloc(1, sizeof *it); it->due = due; it->target = ref(c); it->code = code; it->hold = hold; it->arg = arg; it->fn = ctx_live; it->ud = it; return it;
}
static void ctx_post(Ctx *c, double due, int code, char kind, const double *v) {
  if (kind == 'f') { fido2_request(c, due, (int)v[0]); return; }
  struct { int32_t show; double width, height; } signin = { (int32_t)v[0], v[1], v[2] };
  Blob *b = kind == 's' ? blob(&signin, sizeof signin) : kind ? blob(NULL, kind == 'q' ? 32 : 4) : NULL;  // q: quality, then 0 for RTT, loss, jitter, indicators
  if (b && kind != 's') *(int32_t *)b->d = (int32_t)v[0];
  enqueue(ctx_item(c, due, code, (Obj *)b, b ? b->d : NULL));
}
static void ctx_event(void *c, double due, const Ev *e, const double *v, const char *text) { (void)text; ctx_post(c, due, e->code, e->kind, v); }
// Once connected: an application's window becomes visible, screen capture is ready where the data allows it,
// and the events of remote_events follow ("<ms after the connect> <event> [<values>]", comma-separated).
static void ctx_connected(void *p) {
  Ctx *c = is(p, T_CTX); if (!c) return; Session *x = c->sess; double at = x->srv->next_due, on[3] = { 1 }; const char *l = get(x->ent->item, "remote_events");
  if (!x->ent->desktop) ctx_post(c, at, 28, 'i', on);
  if (flag(x->ent->item, "screen_capture", 0)) ctx_post(c, at, 84, 'i', on);
  schedule(l, ctx_events, sizeof ctx_events / sizeof *ctx_events, at, c, x->id, ctx_event);
}

// ---- security keys: fido2 in remote_events starts the desktop's request for fido2_rp (fido2_user, fido2_credentials); the key's PIN
// is fido2_pin, set first where there is none; the key is touched the ms given with fido2 after the right PIN. Each step is an event with the message. ----
enum { T_FIDO2 = 60, F_MAKE = 90, F_ASSERT, F_GET_PIN, F_SET_PIN = 98, F_PIN_SET, F_SELECT, F_CLOSE };
typedef struct { Obj o; void *self; Ctx *c; int step, wrong, touch_ms; } Fido2;  // self: the slot the events point to
static void fido2_dtor(Obj *o) { unref(((Fido2 *)o)->c); }
static Sec *fido2_data(Fido2 *m) { return m->c->sess->ent->item; }
static Item *fido2_item(Fido2 *m, double due, int step) {
  m->step = step; return ctx_item(m->c, due, step, (Obj *)ref(m), &m->self);
}
static void fido2_send(Fido2 *m, double due, int step) { enqueue(fido2_item(m, due, step)); }
// The request's first step, when it comes: the PIN, or a new one where the key has none (yet).
static void fido2_begin(void *p) {
  Item *it = p; Fido2 *m = (Fido2 *)it->hold; LOCK; const char *pin = get(fido2_data(m), "fido2_pin"); it->code = m->step = pin && *pin ? F_GET_PIN : F_SET_PIN; UNLOCK; ctx_live(it);
}
static void fido2_request(Ctx *c, double due, int touch_ms) {
  Fido2 *m = mk(sizeof *m, T_FIDO2, fido2_dtor); m->self = m; m->c = ref(c); m->touch_ms = touch_ms; Item *it = fido2_item(m, due, 0); it->fn = fido2_begin; enqueue(it); unref(m);
}
#define FIDO2(ret, name, dflt, expr) ret HzFido2Message_##name(void *p) { Fido2 *m = is(p, T_FIDO2); if (!m) return dflt; LOCK; ret r = (expr); UNLOCK; return r; }
void *HzFido2Message_Clone(void *p) { return ref(is(p, T_FIDO2)); }
void HzFido2Message_Free(void *p) { unref(is(p, T_FIDO2)); }
FIDO2(const char *, GetRpIdentifier, NULL, get(fido2_data(m), "fido2_rp"))
FIDO2(const char *, GetUserName, NULL, get(fido2_data(m), "fido2_user"))
FIDO2(bool, GetLastPinWrong, false, m->wrong)
FIDO2(void *, GetCredentials, NULL, strlist(get(fido2_data(m), "fido2_credentials")))
static int fido2_creds(Fido2 *m) { StrList *l = HzFido2Message_GetCredentials(m); int n = HzStringList_Length(l); HzStringList_Free(l); return n; }
// The message of the context's request at the step; a reply to another step does nothing.
static Fido2 *fido2_at(void *ctx, void *msg, int step) { Fido2 *m = is(msg, T_FIDO2); return m && m->c == is(ctx, T_CTX) && m->step == step ? m : NULL; }
// The key touched: the choice of a credential where there are several, else the end.
static void fido2_touched(void *p) { Fido2 *m = p; LOCK; if (m->step == F_MAKE || m->step == F_ASSERT) fido2_send(m, now(), fido2_creds(m) > 1 ? F_SELECT : F_CLOSE); UNLOCK; unref(m); }
// A wrong PIN asks again, flagged; the right one asks for a touch of the key (to register it where the key holds no credential).
bool HzRemoteContext_InputFido2PinCode(void *ctx, void *msg, const char *pin) {
  LOCK; Fido2 *m = fido2_at(ctx, msg, F_GET_PIN); const char *want = m ? get(fido2_data(m), "fido2_pin") : NULL;
  if (m) m->wrong = !pin || !want || strcmp(pin, want) != 0;
  if (m && m->wrong) fido2_send(m, now(), F_GET_PIN);
  else if (m) { fido2_send(m, now(), fido2_creds(m) ? F_ASSERT : F_MAKE);
    later(now() + m->touch_ms / 1000.0, fido2_touched, ref(m)); }
  UNLOCK; return m != NULL;
}
// A new PIN is kept and reported set; none (the prompt's Cancel) ends the request.
bool HzRemoteContext_SetFido2PinCode(void *ctx, void *msg, const char *pin) {
  LOCK; Fido2 *m = fido2_at(ctx, msg, F_SET_PIN); if (m && pin && *pin) put(fido2_data(m), "fido2_pin", pin); if (m) fido2_send(m, now(), pin && *pin ? F_PIN_SET : F_CLOSE); UNLOCK; return m != NULL;
}
bool HzRemoteContext_SubmitFido2CredentialSelection(void *ctx, void *msg, int32_t i) {
  LOCK; Fido2 *m = fido2_at(ctx, msg, F_SELECT); bool ok = m && i >= 0 && i < fido2_creds(m);
  if (ok) { say(3, "%s: session %s signed in to %s with a security key", m->c->sess->srv->host, m->c->sess->id, get(fido2_data(m), "fido2_rp")); fido2_send(m, now(), F_CLOSE); }
  UNLOCK; return ok;
}
// Cancel ends the request; one already ended has nothing left to cancel.
bool HzRemoteContext_CancelFido2Operation(void *ctx, void *msg) {
  LOCK; Fido2 *m = is(msg, T_FIDO2); bool ok = m && m->c == is(ctx, T_CTX); if (ok && m->step != F_CLOSE) fido2_send(m, now(), F_CLOSE); UNLOCK; return ok;
}

// ---- the server's events, from server_events ("<ms after sign-in> <event> [<values>]"), sent while that sign-in lasts ----
// Payloads: t UTF-8 text; r a launch retry (seconds, entitlement id): the launch of that entitlement is shown, could not start,
// and starts after those seconds; w a wake-up warning (quit 0|1, title|information); p a partner launch (protocol, layout, id|SAML artefact).
enum { E_FILE_INFO_READY = 85, E_FILE_DONE, E_FILE_ALL_DONE };
static const Ev srv_events[] = {
  { "smartcard_removed", 48, 0 }, { "launch_retry", 52, 'r' }, { "kill_session", 54, 't' }, { "not_entitled", 56, 't' }, { "not_in_compliance", 59, 't' },
  { "code_monitor", 62, 't' }, { "tunnel_general_error", 67, 't' }, { "tunnel_disconnected", 68, 't' }, { "tunnel_network_interrupted", 69, 't' },
  { "tunnel_socket_error", 70, 't' }, { "tunnel_reconnect_disallowed", 72, 't' }, { "partner_launch", 74, 'p' }, { "network_validation_failed", 103, 't' },
  { "resuming_progress", 107, 't' }, { "resuming_warning", 108, 'w' }, { "resuming_prepare_launch", 109, 't' } };
#pragma pack(push, 4)
typedef struct { uint16_t *id; uint32_t seconds; } RetryInfo;                        // Launch_Retry
typedef struct { uint16_t *title, *info; uint8_t quit; } WakeWarning;                // ResumingFromWakeUpWarning
typedef struct { uint16_t *id; int32_t protocol, layout; uint16_t *saml; } Partner;  // PartnerApp_Launch
#pragma pack(pop)
typedef struct { Server *s; int login, code; char kind; double v[3]; char *text; } SrvEv;
// Ends UTF-16 text at its first '|': returns what follows it (empty where there is none).
static uint16_t *rest16(uint16_t *t) { while (*t && *t != '|') t++; if (*t) *t++ = 0; return t; }
static void srv_at(Server *s, double due, int code, char kind, const double *v, const char *text);
static void srv_fire(void *p) {
  SrvEv *q = p; Server *s = q->s; uint16_t *t; Blob *b = NULL; LOCK;
  if (s->state == S_LOGGED_IN && q->login == s->logins) {
    Ent *e = lookup(s, q->text, NULL); say(3, "%s: server event %d %s", s->host, q->code, q->text);
    if (q->code == E_LAUNCHING) { if (e && s->pending) launch(s, e, 0); }  // the start a retry promised, unless cancelled
    else if (q->kind == 't') emit_msg(s, q->code, strdup(q->text));
    else if (q->kind == 'r') { b = utf16_blob(sizeof(RetryInfo), q->text, &t); *(RetryInfo *)b->d = (RetryInfo){ t, (uint32_t)q->v[0] };
      if (e) { s->last = e; s->pending = 1; emit(s, E_LAUNCHING, ref(e), e); srv_at(s, now() + q->v[0], E_LAUNCHING, 0, q->v, q->text); } }
    else if (q->kind == 'w') { b = utf16_blob(sizeof(WakeWarning), q->text, &t); *(WakeWarning *)b->d = (WakeWarning){ t, rest16(t), q->v[0] != 0 }; }
    else if (q->kind == 'p') { b = utf16_blob(sizeof(Partner), q->text, &t); *(Partner *)b->d = (Partner){ t, (int32_t)q->v[0], (int32_t)q->v[1], rest16(t) }; }
    else emit(s, q->code, NULL, NULL);
    if (b) emit(s, q->code, b, b->d); }
  UNLOCK; unref(s); free(q->text); free(q);
}
static void srv_at(Server *s, double due, int code, char kind, const double *v, const char *text) {
  SrvEv *q = calloc(1, sizeof *q); *q = (SrvEv){ ref(s), s->logins, code, kind, { v[0], v[1], v[2] }, strdup(text ? text : "") };
  later(due, srv_fire, q);
}
static void srv_event(void *s, double due, const Ev *e, const double *v, const char *text) { srv_at(s, due, e->code, e->kind, v, text); }

// ---- the server's plugins ([server] plugins names [plugin ID] sections: name, version, installed_version); the info is
// ready a second after sign-in, and installing one makes its installed version its version ----
enum { T_PLUGIN = 50 };
typedef struct { Obj o; Sec *sec; } Plug;
static Plug *plug(Sec *g) { Plug *x = mk(sizeof *x, T_PLUGIN, NULL); x->sec = g; return x; }
static Sec *plug_sec(Server *s, const char *id) { return s && s->state == S_LOGGED_IN && id && inlist(get(s->sec, "plugins"), id) ? find("plugin", id) : NULL; }
void *HzServer_GetPluginsInfo(void *p) {
  Server *s = is(p, T_SERVER); void *l = NULL; char b[256]; Sec *g; LOCK; const char *ids = s ? get(s->sec, "plugins") : NULL;
  while (item(&ids, b, sizeof b)) if ((g = plug_sec(s, b))) l = HzList_Append(l, plug(g)); UNLOCK; return l;
}
bool HzServer_StartPluginUpdate(void *p, void *ids, int32_t n) {
  Server *s = is(p, T_SERVER); Sec *g; bool ok = false; LOCK;
  for (int i = 0; s && i < n; i++) if ((g = plug_sec(s, ((const char **)ids)[i]))) { const char *v = get(g, "version");
    ok = true; put(g, "installed_version", v ? v : ""); say(3, "%s: plugin %s %s installed", s->host, g->name, v ? v : ""); Plug *x = plug(g); emit(s, E_FILE_DONE, x, x); }
  if (ok) emit(s, E_FILE_ALL_DONE, NULL, NULL); UNLOCK; return ok;
}
#define PLUG(ret, name, dflt, expr) ret HzPluginInfo_##name(void *p) { Plug *x = is(p, T_PLUGIN); if (!x) return dflt; LOCK; ret r = (expr); UNLOCK; return r; }
PLUG(const char *, GetId, NULL, x->sec->name)
PLUG(const char *, GetName, NULL, get(x->sec, "name"))
PLUG(const char *, GetVersion, NULL, get(x->sec, "version"))
PLUG(const char *, GetInstalledVersion, NULL, get(x->sec, "installed_version"))
PLUG(bool, IsUpToDate, false, same(get(x->sec, "installed_version"), get(x->sec, "version")))
void *HzPluginInfo_Clone(void *p) { return ref(is(p, T_PLUGIN)); }
void *HzPluginInfo_Free(void *p) { unref(is(p, T_PLUGIN)); return NULL; }
void HzPluginInfo_FreeList(void *l) { free_list(l); }

// ---- authentication info ----
#define AUTH(ret, name, dflt, expr) ret HzAuthInfo_##name(void *p) { Auth *a = is(p, T_AUTH); return a ? (expr) : dflt; }
void *HzAuthInfo_Clone(void *p) { return ref(is(p, T_AUTH)); }
void HzAuthInfo_Free(void *p) { unref(is(p, T_AUTH)); }
AUTH(int32_t, GetAuthType, 0, a->type)
AUTH(int32_t, Get2FAAuthType, -1, a->type2fa)
AUTH(const char *, GetUsername, NULL, a->user)
AUTH(const char *, GetDomain, NULL, a->domain)
AUTH(const char *, GetErrorMessage, NULL, a->err)
AUTH(const char *, GetDisclaimer, NULL, a->disclaimer)
AUTH(const char *, GetAuthUrl, NULL, a->auth_url)
AUTH(const char *, Get2FALabel, NULL, a->label2fa)
AUTH(const char *, Get2FAUsernameLabel, NULL, a->ulabel)
AUTH(const char *, Get2FAPasscodeLabel, NULL, a->plabel)
AUTH(const char *, GetAnonymousDefaultAccount, NULL, a->anon_default)
AUTH(bool, IsReauth, false, a->reauth)
AUTH(bool, IsUserReadOnly, false, a->readonly)
AUTH(bool, IsHideDomainList, false, a->hide)
AUTH(void *, GetDomains, NULL, strlist(a->domains))         // a fresh list each time: the caller frees it
AUTH(void *, GetAnonymousAccounts, NULL, strlist(a->anon))
void *HzAuthInfo_GetSmartCardCerts(void *p) { Auth *a = is(p, T_AUTH); Certs *l = certs(); for (int i = 0; a && a->cards && i < a->cards->n; i++) certs_add(l, a->cards->v[i]); return l; }
// The client has prepared the launch of an entitlement open before the wake-up: the engine launches it again.
void HzServer_OnResumingFromWakeUpPrepareLaunchDone(void *p, const char *id) {
  Server *s = is(p, T_SERVER); if (!s) return; LOCK; Ent *e = lookup(s, id, NULL); say(3, "%s: prepared launch of %s after wake-up", s->host, id ? id : "");
  if (e) { s->last = e; launch(s, e, 0); } UNLOCK;
}

// ---- entitlement folders: kept per user; a folder holds entitlement ids, a colour and a favourite flag ----
typedef struct { Sec *user; char *name; uint32_t color; int fav; StrList ids; } Fld;
typedef struct { Obj o; char *name; uint32_t color; int fav; } FldCopy;  // what a folder list hands out: a snapshot
static Fld *flds; static int nflds, client_folders;
static int fld_at(Sec *u, const char *name) { for (int i = 0; i < nflds; i++) if (flds[i].user == u && name && !strcmp(flds[i].name, name)) return i; return -1; }
static void fld_copy_dtor(Obj *o) { free(((FldCopy *)o)->name); }
void HzClient_SetClientSupportFolders(int32_t v) { client_folders = v; }
bool HzServer_IsEntitlementFoldersEnabled(void *p) { Server *s = is(p, T_SERVER); return s && client_folders && s->state == S_LOGGED_IN && !s->anon; }
bool HzEntitlement_IsFoldersSupported(void *p) { return is(p, T_ENT) != NULL; }
void HzServer_RefreshEntitlementFolders(void *p) { (void)p; }
void *HzServer_GetEntitlementFolders(void *p) {
  Server *s = is(p, T_SERVER); void *l = NULL; LOCK;
  for (int i = 0; s && s->state == S_LOGGED_IN && i < nflds; i++) if (flds[i].user == s->user) {
    FldCopy *c = mk(sizeof *c, T_FOLDER, fld_copy_dtor); c->name = strdup(flds[i].name); c->color = flds[i].color; c->fav = flds[i].fav; l = HzList_Append(l, c); }
  UNLOCK; return l;
}
// Saves the folder under its new name with these items; no items deletes it; a new name that another folder has is refused.
bool HzServer_UpdateEntitlementFolder(void *p, const char *old, const char *nw, void *ids, int32_t n, uint32_t color, int32_t fav) {
  Server *s = is(p, T_SERVER); bool ok = false; LOCK;
  if (s && s->state == S_LOGGED_IN && old && nw && *nw) { int i = fld_at(s->user, old), j = fld_at(s->user, nw);
    if (n <= 0) { ok = true; if (i >= 0) { free(flds[i].name); for (int k = 0; k < flds[i].ids.n; k++) free(flds[i].ids.v[k]); free(flds[i].ids.v); flds[i] = flds[--nflds]; } }
    else if (j < 0 || j == i) { ok = true;
      if (i < 0) { flds = realloc(flds, (nflds + 1) * sizeof(Fld)); i = nflds++; flds[i] = (Fld){ .user = s->user }; }
      set(&flds[i].name, nw); flds[i].color = color; flds[i].fav = fav;
      for (int k = 0; k < flds[i].ids.n; k++) free(flds[i].ids.v[k]); flds[i].ids.n = 0;
      for (int k = 0; k < n; k++) HzStringList_Append(&flds[i].ids, ((const char **)ids)[k]); }
    say(3, "%s: folder '%s' %s as '%s' with %d items: %s", s->host, old, n > 0 ? "saved" : "deleted", nw, n, ok ? "done" : "name taken"); }
  UNLOCK; return ok;
}
bool HzEntitlement_IsItemInEntitlementFolder(void *p, const char *name) {
  Ent *e = is(p, T_ENT); bool in = false; LOCK; int i = e ? fld_at(e->user, name) : -1;
  for (int k = 0; i >= 0 && k < flds[i].ids.n; k++) in |= same(flds[i].ids.v[k], e->id); UNLOCK; return in;
}
void *HzEntitlementFolder_Clone(void *p) { return ref(is(p, T_FOLDER)); }
void HzEntitlementFolder_Free(void *p) { unref(is(p, T_FOLDER)); }
void HzEntitlementFolder_FreeList(void *l) { free_list(l); }
const char *HzEntitlementFolder_GetName(void *p) { FldCopy *c = is(p, T_FOLDER); return c ? c->name : NULL; }
uint32_t HzEntitlementFolder_GetColorType(void *p) { FldCopy *c = is(p, T_FOLDER); return c ? c->color : 0; }
bool HzEntitlementFolder_IsFavorite(void *p) { FldCopy *c = is(p, T_FOLDER); return c && c->fav; }

// ---- a server's time-outs, counted from sign-in (idle ones from an unlock too); application sessions; auto-connect ----
// A timer is a queued item that runs tick with itself: hold is its server, arg the sign-in it was set for.
static void tick(void *p) {
  Item *it = p; Server *s = (Server *)it->hold; int idle = it->code == E_IDLE_WARNING || it->code == E_IDLE_TIMEOUT; LOCK;
  if (s->state == S_LOGGED_IN && (intptr_t)it->arg == (idle ? s->signins : s->logins) && !(idle && s->locked)) {
    say(3, "%s: time-out event %d", s->host, it->code);
    if (it->code == E_BROKER_TIMEOUT) emit_msg(s, it->code, fmt("Your session on %s has timed out.", s->host));
    else if (it->code == E_BROKER_WARNING) {
      int left = num(s->sec, "session_timeout", 0) - num(s->sec, "session_warning", 0); char *m = fmt("Your session on %s will time out.", s->host); uint16_t *text;
      Blob *b = utf16_blob(sizeof(TimeoutWarning), m, &text); free(m); TimeoutWarning *w = (TimeoutWarning *)b->d; w->seconds = left; w->message = text; emit(s, it->code, b, b->d); }
    else emit(s, it->code, NULL, NULL); }
  UNLOCK; it->hold = NULL; unref(s);
}
static void arm(Server *s, const char *key, int code, int serial) {
  int secs = num(s->sec, key, 0); if (secs <= 0) return;
  Item *it = calloc(1, sizeof *it); it->due = now() + secs; it->fn = tick; it->ud = it; it->hold = ref(s); it->code = code; it->arg = (void *)(intptr_t)serial; enqueue(it);
}
static void signed_in(Server *s, int unlocked) {
  s->signins++; arm(s, "idle_warning", E_IDLE_WARNING, s->signins); arm(s, "idle_timeout", E_IDLE_TIMEOUT, s->signins);
  if (unlocked) return;
  s->logins++; arm(s, "session_warning", E_BROKER_WARNING, s->logins); arm(s, "session_timeout", E_BROKER_TIMEOUT, s->logins);
  double none[3] = { 0 }; schedule(get(s->sec, "server_events"), srv_events, sizeof srv_events / sizeof *srv_events, now(), s, s->host, srv_event);
  if (get(s->sec, "plugins")) srv_at(s, now() + 1, E_FILE_INFO_READY, 0, none, NULL);
  const char *l = get(s->user, "entitlements"); char b[256]; Sec *d;
  while (item(&l, b, sizeof b)) if ((d = find("desktop", b)) && flag(d, "auto_connect", 0)) HzServer_SetAutoConnectTo(s, b, 1);
}
ENT(bool, IsApplicationSession, false, flag(e->item, "application_session", 0))
ENT(bool, CanAutoConnect, false, e->desktop)

// ---- the update service: answers from [client] update_*, and plays the download and install of the version it offers ----
enum { T_UPDATER = 40, T_DEVICE, T_PRINTER };
enum { U_CONNECTED = 1, U_NEW_VERSION, U_LATEST, U_DOWNLOADING = 5, U_INSTALLING = 8, U_DOWNLOADED, U_DOWNLOAD_FAILED, U_INSTALLED, U_INSTALL_FAILED };
typedef struct { Obj o; int run; } Updater;  // run: the download or install under way; Abort ends it
static void post_to(void *target, int code, void *hold, void *arg) {
  Item *it = calloc(1, sizeof *it); it->due = now() + delay_ms / 1000.0; it->target = ref(target); it->code = code; it->hold = hold; it->arg = arg; enqueue(it);
}
void *HzClientUpdater_Create(void) { LOCK; load(); UNLOCK; return mk(sizeof(Updater), T_UPDATER, NULL); }
void HzClientUpdater_Free(void *p) { unref(is(p, T_UPDATER)); }
void *HzClientUpdater_AddEventHandler(void *p, HzEventCb cb, void *ud) { return add_handler(is(p, T_UPDATER), cb, ud); }
bool HzClientUpdater_Connect(void *p, const char *url) { if (!is(p, T_UPDATER)) return false; say(3, "Update service %s: connected", url ? url : ""); post_to(p, U_CONNECTED, NULL, NULL); return true; }
bool HzClientUpdater_Search(void *p) {
  if (!is(p, T_UPDATER)) return false; const char *v = client_kv("update_version");
  struct { const char *version, *market, *build, *notes; } f = { v, client_kv("update_market_version"), client_kv("update_build_number"), client_kv("update_whats_new") };
  say(3, "Update service: %s %s", v && *v ? "offers" : "has nothing newer than", v && *v ? v : client_kv("product_version"));
  if (v && *v) { Blob *b = blob(&f, sizeof f); post_to(p, U_NEW_VERSION, b, b->d); } else post_to(p, U_LATEST, NULL, NULL);
  return true;
}
// A step of a run, delivered unless the run was aborted by then: progress (pct, the payload) or the result (pct < 0).
typedef struct { Updater *u; int run, code; int32_t pct; } UStep;
static void ustep(void *p) {
  UStep *q = p; LOCK; int live = q->u->run == q->run; UNLOCK;
  if (live) { Blob *b = q->pct < 0 ? NULL : blob(&q->pct, sizeof q->pct); Item *it = calloc(1, sizeof *it);
    it->target = ref(q->u); it->code = q->code; it->hold = (Obj *)b; it->arg = b ? b->d : NULL; run(it); }
  unref(q->u); free(q);
}
// Each stage from first to last at 50 and 100%, half a second apart, then the result: failed where [client] update_fails names what.
static bool play(void *p, int first, int last, int done, const char *what) {
  Updater *u = is(p, T_UPDATER); if (!u) return false; LOCK; int run = ++u->run, n = 0, fails = same(client_kv("update_fails"), what);
  for (int c = first; c <= last; c++) for (int pct = 50; pct <= 100; pct += 50) { UStep *q = malloc(sizeof *q); *q = (UStep){ ref(u), run, c, pct }; later(now() + ++n / 2.0, ustep, q); }
  UStep *q = malloc(sizeof *q); *q = (UStep){ ref(u), run, done + fails, -1 }; later(now() + n / 2.0, ustep, q); UNLOCK;
  say(3, "Update service: %s of %s started%s", what, client_kv("update_version"), fails ? ", to fail" : ""); return true;
}
bool HzClientUpdater_Download(void *p) { return play(p, U_DOWNLOADING, U_INSTALLING - 1, U_DOWNLOADED, "download"); }  // downloading, verifying, extracting
bool HzClientUpdater_Install(void *p, const char *path) { (void)path; return play(p, U_INSTALLING, U_INSTALLING, U_INSTALLED, "install"); }
bool HzClientUpdater_Abort(void *p) { Updater *u = is(p, T_UPDATER); if (u) { LOCK; u->run++; UNLOCK; } return u != NULL; }

// ---- devices of this machine, named in [client]: webcams, microphones, speakers, printers (the first is the default) ----
typedef struct { Obj o; char *name; int dflt, selected; } Dev;  // a webcam or microphone (its id is its name), or a printer
static void dev_dtor(Obj *o) { free(((Dev *)o)->name); }
static char *webcam, *microphone, *printing;  // the chosen webcam, microphone and printers
static Dev *dev(const char *name, int tag, int dflt) { Dev *d = mk(sizeof *d, tag, dev_dtor); d->name = strdup(name); d->dflt = dflt; LOCK; d->selected = inlist(printing, name); UNLOCK; return d; }
static void *devices(const char *key, int tag) { const char *l = client_kv(key); char b[256]; void *list = NULL; while (item(&l, b, sizeof b)) list = HzList_Append(list, dev(b, tag, !list)); return list; }
static void *chosen(const char *key, char **name) { LOCK; Dev *d = *name && inlist(client_kv(key), *name) ? dev(*name, T_DEVICE, 0) : NULL; UNLOCK; return d; }
static void choose(char **name, void *p) { Dev *d = is(p, T_DEVICE); LOCK; set(name, d ? d->name : NULL); UNLOCK; store(); }
bool HzClient_GetRtavEnabled(void) { LOCK; load(); bool on = flag(find("client", NULL), "rtav", 0); UNLOCK; return on; }
void *HzClient_GetRtavWebcamList(void) { return devices("webcams", T_DEVICE); }
void *HzClient_GetRtavMicrophoneList(void) { return devices("microphones", T_DEVICE); }
void *HzClient_GetRtavPreferredWebcam(void) { return chosen("webcams", &webcam); }
void *HzClient_GetRtavPreferredMicrophone(void) { return chosen("microphones", &microphone); }
void HzClient_SetRtavPreferredWebcam(void *p) { choose(&webcam, p); }
void HzClient_SetRtavPreferredMicrophone(void *p) { choose(&microphone, p); }
void HzRtavDeviceInfo_Free(void *p) { unref(is(p, T_DEVICE)); }
void HzRtavDeviceInfo_FreeList(void *l) { free_list(l); }
const char *HzRtavDeviceInfo_GetId(void *p) { Dev *d = is(p, T_DEVICE); return d ? d->name : NULL; }
const char *HzRtavDeviceInfo_GetName(void *p) { Dev *d = is(p, T_DEVICE); return d ? d->name : NULL; }
void *HzClient_GetPrintersForRedirect(void) { return devices("printers", T_PRINTER); }
bool HzClient_SetPrintersForRedirect(void *l) {
  char *on = NULL; for (int i = 0; i < HzList_Length(l); i++) { Dev *d = is(HzList_GetData(l, i), T_PRINTER); if (d && d->selected) append(&on, ",", d->name); }
  LOCK; free(printing); printing = on; UNLOCK; store(); return true;
}
void HzPrinterInfo_Free(void *p) { unref(is(p, T_PRINTER)); }
void HzPrinterInfo_FreeList(void *l) { free_list(l); }
const char *HzPrinterInfo_GetName(void *p) { Dev *d = is(p, T_PRINTER); return d ? d->name : NULL; }
bool HzPrinterInfo_IsDefault(void *p) { Dev *d = is(p, T_PRINTER); return d && d->dflt; }
bool HzPrinterInfo_IsSelected(void *p) { Dev *d = is(p, T_PRINTER); return d && d->selected; }
void HzPrinterInfo_SetSelected(void *p, int32_t v) { Dev *d = is(p, T_PRINTER); if (d) d->selected = v; }
// Speakers: the engine keeps its lists, items { guid, description }, both the speaker's name; the preferred list is a copy of the client's.
typedef struct { char *guid, *description; } Speaker;
static void *speakers, *preferred_speakers;
static void *speaker_list(const char *l) { void *list = NULL; char b[256]; while (item(&l, b, sizeof b)) { Speaker *k = malloc(sizeof *k); k->guid = strdup(b); k->description = strdup(b); list = HzList_Append(list, k); } return list; }
void *HzClient_GetAudioOutDeviceList(void) { LOCK; if (!speakers) speakers = speaker_list(client_kv("speakers")); UNLOCK; return speakers; }
void *HzClient_GetAudioOutPreferredDeviceList(void) { return preferred_speakers; }
static void prefer_speakers(void *l) {
  LOCK; void *old = preferred_speakers; preferred_speakers = l; UNLOCK;
  for (Node *x = old, *nx; x; x = nx) { nx = x->next; Speaker *k = x->data; free(k->guid); free(k->description); free(k); free(x); }
}
void HzClient_SetAudioOutPreferredDeviceList(void *l) {
  void *copy = NULL; for (int i = 0; i < HzList_Length(l); i++) { Speaker *k = HzList_GetData(l, i), *c = malloc(sizeof *c); c->guid = sdup(k->guid); c->description = sdup(k->description); copy = HzList_Append(copy, c); }
  prefer_speakers(copy); store();
}
// The chosen devices and options, kept as the engine keeps its own settings: key = value lines in engine-settings in the
// client's configuration folder ($XDG_CONFIG_HOME/horizon-client, else ~/.config/horizon-client), read back at init.
static char *settings_path(void) { const char *x = getenv("XDG_CONFIG_HOME"); return x && *x ? fmt("%s/horizon-client/engine-settings", x) : fmt("%s/.config/horizon-client/engine-settings", getenv("HOME")); }
static void store(void) {
  char *path = settings_path(), *sp = NULL; LOCK; for (Node *x = preferred_speakers; x; x = x->next) append(&sp, ",", ((Speaker *)x->data)->description);
  FILE *f = fopen(path, "w");
  if (f) { fprintf(f, "webcam = %s\nmicrophone = %s\nmicrophone_option = %d\nspeakers = %s\nspeaker_option = %d\nprinters = %s\nprinter_option = %d\n",
             webcam ? webcam : "", microphone ? microphone : "", mic_opt, sp ? sp : "", audio_opt, printing ? printing : "", printer_opt); fclose(f); }
  UNLOCK; free(sp); free(path);
}
static void restore(void) {
  char *path = settings_path(), line[1024]; FILE *f = fopen(path, "r"); Sec s = { 0 };
  while (f && fgets(line, sizeof line, f)) { char *eq = strchr(line, '='); if (eq) { *eq = 0; put(&s, trim(line), trim(eq + 1)); } }
  if (f) fclose(f); free(path);
  LOCK; set(&webcam, get(&s, "webcam")); set(&microphone, get(&s, "microphone")); set(&printing, get(&s, "printers"));
  mic_opt = num(&s, "microphone_option", 0); audio_opt = num(&s, "speaker_option", 0); printer_opt = num(&s, "printer_option", 0); UNLOCK;
  prefer_speakers(speaker_list(get(&s, "speakers")));
  for (int i = 0; i < s.n; i++) { free(s.kv[i].k); free(s.kv[i].v); } free(s.kv);
}
