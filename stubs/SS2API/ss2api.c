/*
 * Stand-in for SS2API.dll, the native API of the XON Log-1 (SS2) device.
 * A device is not rebuilt here: this library plays one connected SS2 so that the
 * Utility's SS2DeviceModel runs on Linux (built with gcc as libSS2API.so).
 *
 * The device is read from the file named by the environment variable SS2API_DEVICE_FILE:
 *   line 1: the 20-character serial number
 *   then one line per recording: <start, unix seconds> <interval ms> <record count>
 *   (a start before 2016 plays a recording made without a valid clock)
 * Without that file no device answers. Erase, time and recording settings act on the
 * device in memory. Record i of a recording gives acc (0.001*i, -0.001*i, 1) g,
 * rot (1, 2, 3) dps, 20 + 0.01*i degrees, 1013 hPa, one magnet count every 10th record.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_RECORDINGS 16

#pragma pack(push, 1)
typedef struct { uint32_t sampling_ratio; uint8_t mg_en; } RecConf;
typedef struct { int64_t time; uint32_t delay; uint32_t rec_cnt; uint8_t mg_en; } MetaData;
typedef struct {
    float acc_x, acc_y, acc_z, rot_x, rot_y, rot_z, deg, prs;
    uint16_t mag_cnt;
    uint8_t mag_sw;
} SensorData;
#pragma pack(pop)

typedef struct { uint32_t recording; uint32_t next; } Reader;

static char loaded_file[4096];
static char serial[21];
static MetaData recordings[MAX_RECORDINGS];
static int recording_count;
static RecConf conf = { 80, 1 };
static uint64_t device_time;

static int load_device(void)
{
    const char *path = getenv("SS2API_DEVICE_FILE");
    if (path == NULL) return 0;
    if (serial[0] != '\0' && strcmp(path, loaded_file) == 0) return 1;

    FILE *f = fopen(path, "r");
    serial[0] = '\0';
    recording_count = 0;
    if (f == NULL) return 0;
    if (fscanf(f, "%20s", serial) == 1 && strlen(serial) == 20) {
        long long start;
        unsigned delay, count;
        while (recording_count < MAX_RECORDINGS && fscanf(f, "%lld %u %u", &start, &delay, &count) == 3) {
            MetaData *m = &recordings[recording_count++];
            m->time = start;
            m->delay = delay;
            m->rec_cnt = count;
            m->mg_en = conf.mg_en;
        }
        snprintf(loaded_file, sizeof loaded_file, "%s", path);
    } else {
        serial[0] = '\0';
    }
    fclose(f);
    return serial[0] != '\0';
}

static int is_device(const char *sn)
{
    return sn != NULL && serial[0] != '\0' && strcmp(sn, serial) == 0;
}

uint32_t ss2_get_dev_list(char **list)
{
    *list = NULL;
    if (!load_device()) return 0;
    *list = calloc(1, 42);
    memcpy(*list, serial, 20);
    return 1;
}

void ss2_free(void *ptr) { free(ptr); }

uint8_t ss2_indicate(char *sn) { return is_device(sn); }

uint8_t ss2_ping(char *sn) { return is_device(sn); }

uint8_t ss2_set_erase_rec(char *sn)
{
    if (!is_device(sn)) return 0;
    recording_count = 0;
    return 1;
}

uint8_t ss2_set_time(char *sn, uint64_t time, uint16_t ms)
{
    if (!is_device(sn)) return 0;
    device_time = time * 1000 + ms;
    return 1;
}

uint8_t ss2_set_rec_conf(char *sn, RecConf c)
{
    if (!is_device(sn) || (c.sampling_ratio != 80 && c.sampling_ratio != 1000)) return 0;
    conf = c;
    return 1;
}

uint8_t ss2_get_rec_conf(char *sn, RecConf *c)
{
    if (!is_device(sn)) return 0;
    *c = conf;
    return 1;
}

int32_t ss2_get_meta_info(char *sn, MetaData **meta)
{
    *meta = NULL;
    if (!is_device(sn)) return -1;
    *meta = malloc(sizeof(MetaData) * (recording_count > 0 ? recording_count : 1));
    memcpy(*meta, recordings, sizeof(MetaData) * recording_count);
    return recording_count;
}

void *ss2_get_rec_data_init(char *sn, uint8_t meta_no)
{
    if (!is_device(sn) || meta_no >= recording_count) return NULL;
    Reader *r = calloc(1, sizeof(Reader));
    r->recording = meta_no;
    return r;
}

uint8_t ss2_get_rec_data(void *dev, SensorData *data)
{
    Reader *r = dev;
    if (r == NULL || r->recording >= (uint32_t)recording_count || r->next >= recordings[r->recording].rec_cnt) return 0;
    uint32_t i = r->next++;
    data->acc_x = 0.001f * i;
    data->acc_y = -0.001f * i;
    data->acc_z = 1.0f;
    data->rot_x = 1.0f;
    data->rot_y = 2.0f;
    data->rot_z = 3.0f;
    data->deg = 20.0f + 0.01f * i;
    data->prs = 1013.0f;
    data->mag_cnt = (i % 10 == 0) ? 1 : 0;
    data->mag_sw = (uint8_t)((i / 10) % 2);
    return 1;
}

void ss2_con_close(void *dev) { free(dev); }
