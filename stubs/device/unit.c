/*
 * Stand-in for the radio-link unit on USB and for its vendor libraries (USB.dll and XamarinPSA).
 * It is not the vendor's code: it simulates one unit so that Tallarix runs without hardware.
 *
 * The unit's state is read from the text file named by TALLARIX_UNIT (key=value lines, see the
 * README). The unit is plugged in while that file exists; deleting the file unplugs it. Setters
 * change a pending copy that ABL_RestartSystem applies; a firmware image pulled through the read
 * callback is written next to the state file as <state file>.fw.
 *
 * The same library is loaded under both names, so each name gets its own copy of the state; the
 * USB side only needs to know whether the unit is there.
 */
#include <ctype.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define MAX_FREQS 64
#define MAX_RECEIVERS 4
#define CHANNELS 18
#define STATS 64

typedef struct {
    int32_t frequency; /* kHz */
    int32_t transmit_type;
    int32_t bounding_channel;
    uint8_t is_dfs, is_dfs_long_cac, is_etsi, is_reserved, group_a, group_b, group_c, group_d;
    uint16_t current_pin, average_pin;
    int32_t dfs_ban_time;
    uint8_t purpose_auto, purpose_race, purpose_link_establish, purpose_reserved;
} FrequencyInfoEntry;

typedef struct {
    uint8_t supports_20mhz, supports_40mhz, supports_fixed_frequency;
} SystemCapabilities;

typedef struct {
    uint8_t mac[6];
    char serial[64];
} RegisteredDeviceInfoSDK;

typedef struct {
    int32_t type; /* 0 hold, 1 set */
    uint8_t value;
} SbusFailsafeChannel;

typedef struct {
    int bandwidth;       /* Bandwidth enum: 0 = 40 MHz, 1 = 20 MHz */
    uint32_t fixed_freq; /* kHz, 0xFFFFFFFF = Auto */
    int sub_region;
    int fine_antenna;    /* -1 = not supported */
    int sbus_rate;
    int failsafe_timeout;
    SbusFailsafeChannel channels[CHANNELS];
} Settings;

typedef struct {
    int vid, pid, side, boot, region, app_protocol;
    char product[64], serial[64], amn[64];
    SystemCapabilities caps;
    FrequencyInfoEntry freqs[MAX_FREQS];
    int freq_count;
    RegisteredDeviceInfoSDK receivers[MAX_RECEIVERS];
    int receiver_count;
    uint16_t stats[STATS];
    Settings file, active, pending;
} Unit;

typedef int (*WriteDevice)(const void *data, int length);
typedef int (*ReadFirmware)(int offset, void *data, int length);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Unit unit;
static int loaded;
static struct timespec loaded_mtime;
static int progress = -1;
static int psa_handle, abl_handle, usb_handle;

static const char *state_path(void)
{
    const char *p = getenv("TALLARIX_UNIT");
    return p && *p ? p : NULL;
}

static int parse_mac(const char *s, uint8_t mac[6])
{
    unsigned int b[6];
    if (sscanf(s, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) != 6)
        return -1;
    for (int i = 0; i < 6; i++)
        mac[i] = (uint8_t)b[i];
    return 0;
}

static void set_key(Unit *u, const char *key, char *val)
{
    Settings *s = &u->file;
    if (!strcmp(key, "vid")) u->vid = (int)strtol(val, NULL, 0);
    else if (!strcmp(key, "pid")) u->pid = (int)strtol(val, NULL, 0);
    else if (!strcmp(key, "side")) u->side = !strcmp(val, "TX") ? 1 : !strcmp(val, "RX") ? 2 : -1;
    else if (!strcmp(key, "boot")) u->boot = atoi(val);
    else if (!strcmp(key, "product")) snprintf(u->product, sizeof u->product, "%s", val);
    else if (!strcmp(key, "serial")) snprintf(u->serial, sizeof u->serial, "%s", val);
    else if (!strcmp(key, "amn")) snprintf(u->amn, sizeof u->amn, "%s", val);
    else if (!strcmp(key, "region")) u->region = atoi(val);
    else if (!strcmp(key, "subregion")) s->sub_region = atoi(val);
    else if (!strcmp(key, "bandwidth")) s->bandwidth = atoi(val) == 40 ? 0 : 1;
    else if (!strcmp(key, "bandwidths")) {
        u->caps.supports_20mhz = strstr(val, "20") != NULL;
        u->caps.supports_40mhz = strstr(val, "40") != NULL;
    }
    else if (!strcmp(key, "fixedfreq_support")) u->caps.supports_fixed_frequency = (uint8_t)atoi(val);
    else if (!strcmp(key, "fixedfreq")) s->fixed_freq = !strcmp(val, "auto") ? 0xFFFFFFFFu : (uint32_t)atoi(val) * 1000u;
    else if (!strcmp(key, "frequencies")) {
        /* MHz:transmit:bonding[:dfs], comma separated */
        u->freq_count = 0;
        for (char *e = strtok(val, ","); e && u->freq_count < MAX_FREQS; e = strtok(NULL, ",")) {
            int mhz = 0, tt = 1, bc = 0, dfs = 0;
            if (sscanf(e, "%d:%d:%d:%d", &mhz, &tt, &bc, &dfs) < 1)
                continue;
            FrequencyInfoEntry *f = &u->freqs[u->freq_count++];
            memset(f, 0, sizeof *f);
            f->frequency = mhz * 1000;
            f->transmit_type = tt;
            f->bounding_channel = bc;
            f->is_dfs = (uint8_t)dfs;
        }
    }
    else if (!strcmp(key, "fineantenna")) s->fine_antenna = atoi(val);
    else if (!strcmp(key, "sbusrate")) s->sbus_rate = atoi(val);
    else if (!strcmp(key, "failsafe_timeout")) s->failsafe_timeout = atoi(val);
    else if (!strcmp(key, "channels")) {
        /* H (hold) or a value -100..100 (set), comma separated */
        int i = 0;
        for (char *e = strtok(val, ","); e && i < CHANNELS; e = strtok(NULL, ","), i++) {
            s->channels[i].type = toupper((unsigned char)*e) == 'H' ? 0 : 1;
            s->channels[i].value = s->channels[i].type ? (uint8_t)(int8_t)atoi(e) : 0;
        }
    }
    else if (!strcmp(key, "appprotocol")) u->app_protocol = atoi(val);
    else if (!strcmp(key, "receivers")) {
        /* MAC/serial, comma separated */
        u->receiver_count = 0;
        for (char *e = strtok(val, ","); e && u->receiver_count < MAX_RECEIVERS; e = strtok(NULL, ",")) {
            RegisteredDeviceInfoSDK *r = &u->receivers[u->receiver_count];
            char *sn = strchr(e, '/');
            memset(r, 0, sizeof *r);
            if (sn) {
                *sn++ = 0;
                snprintf(r->serial, sizeof r->serial, "%s", sn);
            }
            if (parse_mac(e, r->mac) == 0)
                u->receiver_count++;
        }
    }
    else if (!strcmp(key, "statistics")) {
        /* one value for every second word of the 64-word record */
        int i = 0;
        for (char *e = strtok(val, ","); e && i < STATS / 2; e = strtok(NULL, ","), i++)
            u->stats[2 * i] = (uint16_t)atoi(e);
    }
}

static int read_unit(const char *path, Unit *u)
{
    FILE *f = fopen(path, "r");
    char line[4096];
    if (!f)
        return -1;
    memset(u, 0, sizeof *u);
    u->vid = 0x2F3A;
    u->pid = 0x0101;
    u->side = 1;
    u->region = 1;
    u->app_protocol = 2;
    strcpy(u->product, "UAV200");
    strcpy(u->serial, "TLX000000000001");
    strcpy(u->amn, "2.1.3");
    u->caps.supports_20mhz = u->caps.supports_40mhz = 1;
    u->file.bandwidth = 1;
    u->file.fixed_freq = 0xFFFFFFFFu;
    u->file.sbus_rate = 6300;
    u->file.failsafe_timeout = 1;
    while (fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '='), *end;
        if (line[0] == '#' || !eq)
            continue;
        *eq = 0;
        end = eq + 1 + strcspn(eq + 1, "\r\n");
        *end = 0;
        set_key(u, line, eq + 1);
    }
    fclose(f);
    u->active = u->pending = u->file;
    return 0;
}

/* Loads the unit on first use and again whenever the file changed; fails while it is unplugged. */
static int present(void)
{
    const char *path = state_path();
    struct stat st;
    if (!path || stat(path, &st) != 0) {
        loaded = 0;
        return 0;
    }
    if (!loaded || st.st_mtim.tv_sec != loaded_mtime.tv_sec || st.st_mtim.tv_nsec != loaded_mtime.tv_nsec) {
        if (read_unit(path, &unit) != 0)
            return 0;
        loaded = 1;
        loaded_mtime = st.st_mtim;
    }
    return 1;
}

static void copy_string(char *dst, int size, const char *src)
{
    if (size <= 0)
        return;
    memset(dst, 0, (size_t)size);
    strncpy(dst, src, (size_t)size - 1);
}

#define UNIT_CALL_IF(cond, body) do { int rc_ = -1; (void)abl; pthread_mutex_lock(&lock); if (present() && (cond)) { body; rc_ = 0; } pthread_mutex_unlock(&lock); return rc_; } while (0)
#define UNIT_CALL(body) UNIT_CALL_IF(1, body)

/* ---- USB.dll ---- */

int usb_init(void) { return 0; }

int usb_is_available(int vid, int pid)
{
    int rc;
    pthread_mutex_lock(&lock);
    rc = present() && vid == unit.vid && pid == unit.pid;
    pthread_mutex_unlock(&lock);
    return rc;
}

void *usb_open(int vid, int pid) { return usb_is_available(vid, pid) ? &usb_handle : NULL; }

int usb_write_raw(void *device, const uint8_t *data, int size) { (void)data; return device && state_path() && access(state_path(), F_OK) == 0 ? size : -4; }

/* Nothing ever arrives: a read waits like a USB read with a timeout, then reports the timeout (-7),
 * or no device (-4) once the unit is unplugged. */
int usb_read_raw(void *device, uint8_t *data, int size)
{
    (void)data; (void)size;
    if (!device || !state_path() || access(state_path(), F_OK) != 0)
        return -4;
    usleep(50000);
    return -7;
}

int usb_close(void *device) { (void)device; return 0; }

/* ---- XamarinPSA ---- */

void *CreatePSA(WriteDevice write) { (void)write; return &psa_handle; }

void *CreateInternalABL(void *psa) { (void)psa; return &abl_handle; }

void ABL_ReadDeviceCallback(void *abl, const uint8_t *buffer, int size) { (void)abl; (void)buffer; (void)size; }

int PSA_WaitEvent(void *psa, uint8_t event_id, int timeout, uint8_t *buffer, int16_t size, int16_t *actual)
{
    int p = progress;
    (void)psa; (void)timeout;
    *actual = 0;
    if (event_id != 0 || p < 0 || size < 1)
        return -7;
    buffer[0] = (uint8_t)p;
    *actual = 1;
    return 0;
}

int ABL_GetDeviceType(void *abl, int *side) { UNIT_CALL(*side = unit.side); }
int ABL_IsBootloader(void *abl, int *boot) { UNIT_CALL(*boot = unit.boot != 0); }
int ABL_GetProductId(void *abl, char *id, int size) { UNIT_CALL(copy_string(id, size, unit.product)); }
int ABL_GetSerial(void *abl, char *serial, int size) { UNIT_CALL(copy_string(serial, size, unit.serial)); }
int ABL_GetAmnVersion(void *abl, char *version, int size) { UNIT_CALL(copy_string(version, size, unit.amn)); }
int ABL_GetAppProtocol(void *abl, int *protocol) { UNIT_CALL(*protocol = unit.app_protocol); }
int ABL_GetRegion(void *abl, int *region) { UNIT_CALL(*region = unit.region); }
int ABL_GetSystemCapabilities(void *abl, SystemCapabilities *caps) { UNIT_CALL(*caps = unit.caps); }
int ABL_GetBandwidth(void *abl, int *bandwidth) { UNIT_CALL(*bandwidth = unit.active.bandwidth); }
int ABL_SetBandwidth(void *abl, int bandwidth) { UNIT_CALL(unit.pending.bandwidth = bandwidth); }
int ABL_GetSubRegion(void *abl, int *sub_region) { UNIT_CALL(*sub_region = unit.active.sub_region); }
int ABL_SetSubRegion(void *abl, int sub_region) { UNIT_CALL(unit.pending.sub_region = sub_region); }
int ABL_GetFixedFrequency(void *abl, uint32_t *frequency) { UNIT_CALL(*frequency = unit.active.fixed_freq); }
int ABL_SetFixedFrequency(void *abl, uint32_t frequency) { UNIT_CALL(unit.pending.fixed_freq = frequency); }
int ABL_GetFrequencyCount(void *abl, int *count) { UNIT_CALL(*count = unit.freq_count); }
int ABL_GetSbusRate(void *abl, int *rate) { UNIT_CALL(*rate = unit.active.sbus_rate); }
int ABL_SetSbusRate(void *abl, int rate) { UNIT_CALL(unit.pending.sbus_rate = rate); }
int ABL_GetSbusFailsafeTimeout(void *abl, int *timeout) { UNIT_CALL(*timeout = unit.active.failsafe_timeout); }
int ABL_SetSbusFailsafeTimeout(void *abl, int timeout) { UNIT_CALL(unit.pending.failsafe_timeout = timeout); }
int ABL_GetRegisteredDevicesCount(void *abl, int *count) { UNIT_CALL(*count = unit.receiver_count); }
int ABL_UnregisterAllDevices(void *abl) { UNIT_CALL(unit.receiver_count = 0); }
int ABL_RestartSystem(void *abl) { UNIT_CALL(unit.active = unit.pending); }
int ABL_DeleteUserStatistics(void *abl) { UNIT_CALL(memset(unit.stats, 0, sizeof unit.stats)); }

int ABL_GetFrequencyInfo(void *abl, int index, FrequencyInfoEntry *info)
{
    UNIT_CALL_IF(index >= 0 && index < unit.freq_count, *info = unit.freqs[index]);
}

int ABL_GetRegisteredDeviceInfo(void *abl, int index, RegisteredDeviceInfoSDK *info)
{
    UNIT_CALL_IF(index >= 0 && index < unit.receiver_count, *info = unit.receivers[index]);
}

int ABL_GetFineAntenna(void *abl, int *fine_antenna)
{
    UNIT_CALL_IF(unit.active.fine_antenna >= 0, *fine_antenna = unit.active.fine_antenna);
}

int ABL_SetFineAntenna(void *abl, int fine_antenna)
{
    UNIT_CALL_IF(unit.active.fine_antenna >= 0, unit.pending.fine_antenna = fine_antenna);
}

int ABL_GetSbusFailsafeChannels(void *abl, SbusFailsafeChannel *channels, int size, int *actual)
{
    int n = size < CHANNELS ? size : CHANNELS;
    UNIT_CALL(memcpy(channels, unit.active.channels, sizeof *channels * (size_t)n); *actual = n);
}

int ABL_SetSbusFailsafeChannels(void *abl, const SbusFailsafeChannel *channels, int size, int *actual)
{
    int n = size < CHANNELS ? size : CHANNELS;
    UNIT_CALL(memcpy(unit.pending.channels, channels, sizeof *channels * (size_t)n); *actual = n);
}

/* Back to the settings of the state file; the restart that follows applies them. */
int ABL_RestoreDefaultConfigration(void *abl)
{
    UNIT_CALL(
        unit.pending.bandwidth = unit.file.bandwidth;
        unit.pending.fixed_freq = unit.file.fixed_freq;
        unit.pending.sub_region = unit.file.sub_region;
        unit.pending.fine_antenna = unit.file.fine_antenna);
}

int ABL_UnregisterDevice(void *abl, const uint8_t *mac, int size)
{
    int rc = -1;
    (void)abl;
    pthread_mutex_lock(&lock);
    if (present() && size == 6) {
        for (int i = 0; i < unit.receiver_count; i++) {
            if (memcmp(unit.receivers[i].mac, mac, 6) == 0) {
                memmove(&unit.receivers[i], &unit.receivers[i + 1], sizeof unit.receivers[0] * (size_t)(unit.receiver_count - i - 1));
                unit.receiver_count--;
                rc = 0;
                break;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

int ABL_ReadUserStatistics(void *abl, uint16_t *stats, int size, int *actual)
{
    int n = size < STATS ? size : STATS;
    UNIT_CALL(memcpy(stats, unit.stats, sizeof *stats * (size_t)n); *actual = n);
}

/* Pulls the whole image (the size is learned from the short read at its end), then writes it page
 * by page, re-reading each page and reporting the progress that PSA_WaitEvent hands out. */
static int upgrade(ReadFirmware read, const char *product_id)
{
    enum { PAGE = 4096 };
    uint8_t *image = NULL;
    int size = 0, n, rc = -1;
    char out[4096];
    FILE *f;

    pthread_mutex_lock(&lock);
    n = present();
    pthread_mutex_unlock(&lock);
    if (!n || (product_id && strcmp(product_id, unit.product) != 0))
        return -1;

    progress = 0;
    do {
        uint8_t *grown = realloc(image, (size_t)size + PAGE);
        if (!grown)
            goto done;
        image = grown;
        n = read(size, image + size, PAGE);
        if (n < 0)
            goto done;
        size += n;
    } while (n == PAGE);
    if (size == 0)
        goto done;

    for (int offset = 0; offset < size; offset += PAGE) {
        uint8_t page[PAGE];
        int len = size - offset < PAGE ? size - offset : PAGE;
        if (read(offset, page, len) != len || memcmp(page, image + offset, (size_t)len) != 0)
            goto done;
        progress = (offset + len) * 100 / size;
        usleep(1500000 / ((size + PAGE - 1) / PAGE));
    }

    snprintf(out, sizeof out, "%s.fw", state_path());
    f = fopen(out, "wb");
    if (!f)
        goto done;
    rc = fwrite(image, 1, (size_t)size, f) == (size_t)size ? 0 : -1;
    fclose(f);
    if (rc == 0) {
        pthread_mutex_lock(&lock);
        unit.boot = 0;
        pthread_mutex_unlock(&lock);
    }
done:
    free(image);
    return rc;
}

int ABL_FirmwareUpgrade(void *abl, ReadFirmware read) { (void)abl; return upgrade(read, NULL); }
int ABL_ProtectedFirmwareUpgrade(void *abl, ReadFirmware read, const char *product_id) { (void)abl; return upgrade(read, product_id); }
int ABL_ProductionFirmwareUpgrade(void *abl, ReadFirmware read, const char *product_id) { (void)abl; return upgrade(read, product_id); }
