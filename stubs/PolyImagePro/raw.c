/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): camera raw files, opened and
   developed through LibRaw. Settings for vendor SDKs that are not here (Canon, Kodak, Nikon) are kept and
   change nothing. */
#include "pip.h"
#include <libraw/libraw.h>
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    libraw_data_t *lr;
    int method;
    uint16_t temperature, boxWidth, boxHeight;
    int autoWB, neutral;
    float mul[4];
    double Yb, La, gamma;
    int32_t surround;
    uint8_t low, high;
    ProgressCallback cb, developCb; /* the raw object's own, kept from its opening, and a develop call's */
    uint32_t arg, developArg;
} Raw;

#define MAX_RAW 256
static Raw *raws[MAX_RAW + 1];

static Raw *raw(uint32_t h) { return h && h <= MAX_RAW ? raws[h] : NULL; }

static double det3(double m[3][3])
{
    return m[0][0] * (m[1][1] * m[2][2] - m[1][2] * m[2][1]) - m[0][1] * (m[1][0] * m[2][2] - m[1][2] * m[2][0]) +
           m[0][2] * (m[1][0] * m[2][1] - m[1][1] * m[2][0]);
}

/* The white balance multipliers (green 1) for light of the temperature in kelvin, in the camera's own channels:
   the light's linear sRGB colour taken back through LibRaw's camera to sRGB matrix and the camera's daylight
   multipliers. Its colour: the daylight locus from 4000 K, the black-body locus below. */
static void kelvin_mul(const Raw *r, double kelvin, double mul[3])
{
    double t = kelvin, x, y;
    if (t >= 4000)
    {
        x = t <= 7000 ? -4.6070e9 / (t * t * t) + 2.9678e6 / (t * t) + 0.09911e3 / t + 0.244063
                      : -2.0064e9 / (t * t * t) + 1.9018e6 / (t * t) + 0.24748e3 / t + 0.237040;
        y = -3 * x * x + 2.870 * x - 0.275;
    }
    else
    {
        x = -0.2661239e9 / (t * t * t) - 0.2343589e6 / (t * t) + 0.8776956e3 / t + 0.179910;
        y = t <= 2222 ? -1.1063814 * x * x * x - 1.34811020 * x * x + 2.18555832 * x - 0.20219683
                      : -0.9549476 * x * x * x - 1.37418593 * x * x + 2.09137015 * x - 0.16748867;
    }
    static const double srgb[3][3] = {{3.2406, -1.5372, -0.4986}, {-0.9689, 1.8758, 0.0415}, {0.0557, -0.2040, 1.0570}};
    double xyz[3] = {x / y, 1, (1 - x - y) / y}, rgb[3], a[3][3], cam[3];
    for (int i = 0; i < 3; i++)
        rgb[i] = srgb[i][0] * xyz[0] + srgb[i][1] * xyz[1] + srgb[i][2] * xyz[2];
    for (int i = 0; i < 3; i++)
        for (int j = 0; j < 3; j++)
            a[i][j] = r->lr->rawdata.color.rgb_cam[i][j];
    double det = det3(a);
    for (int c = 0; c < 3; c++)
    {
        double b[3][3]; /* Cramer's rule: the balanced camera channel that the matrix takes to rgb */
        memcpy(b, a, sizeof b);
        for (int i = 0; i < 3; i++)
            b[i][c] = rgb[i];
        float pre = r->lr->rawdata.color.pre_mul[c] > 0 ? r->lr->rawdata.color.pre_mul[c] : 1;
        cam[c] = fmax(1e-6, (det != 0 ? det3(b) / det : rgb[c]) / pre);
    }
    for (int c = 0; c < 3; c++)
        mul[c] = cam[1] / cam[c];
}

/* The temperature whose light the white balance multipliers correct. */
static uint16_t temperature_of(const Raw *r, const float *mul)
{
    double best = 1e30, m[3];
    uint16_t t = 5000;
    if (mul[0] <= 0 || mul[2] <= 0)
        return t;
    for (int k = 2000; k <= 12000; k += 50)
    {
        kelvin_mul(r, k, m);
        double d = fabs(log((m[0] / m[2]) / (mul[0] / mul[2])));
        if (d < best)
            best = d, t = (uint16_t)k;
    }
    return t;
}

static int progress(void *data, enum LibRaw_progress stage, int iteration, int expected)
{
    Raw *r = data;
    (void)iteration, (void)expected;
    int bit = 0;
    while (bit < 31 && !((unsigned)stage & (1u << bit)))
        bit++;
    pip_progress(r->cb, r->arg, bit * 100 / 20 > 100 ? 100 : bit * 100 / 20);
    pip_progress(r->developCb, r->developArg, bit * 100 / 20 > 100 ? 100 : bit * 100 / 20);
    return 0;
}

/* Opens and unpacks the file; 0 with a message when it is no raw file LibRaw reads. */
static Raw *open_raw(const char *name, int method, ProgressCallback cb, uint32_t arg, const char **error)
{
    Raw *r = calloc(1, sizeof *r);
    r->lr = libraw_init(0);
    r->method = method, r->cb = cb, r->arg = arg;
    r->Yb = 20, r->La = 64, r->surround = 1, r->gamma = 1;
    libraw_set_progress_handler(r->lr, progress, r);
    int status = libraw_open_file(r->lr, name);
    if (status == LIBRAW_SUCCESS)
        status = libraw_unpack(r->lr);
    if (status != LIBRAW_SUCCESS)
    {
        *error = libraw_strerror(status);
        libraw_close(r->lr);
        free(r);
        return NULL;
    }
    r->temperature = temperature_of(r, r->lr->color.cam_mul);
    pip_progress(cb, arg, 100);
    return r;
}

static void close_raw(Raw *r)
{
    libraw_close(r->lr);
    free(r);
}

uint32_t cLoadCameraRawExPW(const uint16_t *fileName, int32_t method, ProgressCallback cb, uint32_t arg, uint16_t **error)
{
    char *name = pip_utf8(fileName);
    const char *message = NULL;
    Raw *r = open_raw(name, method, cb, arg, &message);
    free(name);
    uint32_t h = 0;
    for (uint32_t i = 1; r && i <= MAX_RAW && !h; i++)
        if (!raws[i])
            raws[i] = r, h = i;
    if (r && !h)
        close_raw(r), message = "Too many camera raw objects are open.";
    *error = pip_bstr(message ? message : "");
    return h;
}

void cDestroyCameraRaw(uint32_t h)
{
    if (raw(h))
        close_raw(raws[h]), raws[h] = NULL;
}

uint16_t cRAW_GetColorTemperature(uint32_t h) { return raw(h) ? raw(h)->temperature : 0; }

void cRAW_SetColorTemperature(uint32_t h, uint16_t t)
{
    Raw *r = raw(h);
    if (r)
        r->temperature = t, r->autoWB = r->neutral = 0;
}

uint16_t cRAW_GetWidth(uint32_t h) { Raw *r = raw(h); return r ? (r->lr->sizes.flip & 4 ? r->lr->sizes.height : r->lr->sizes.width) : 0; }
uint16_t cRAW_GetHeight(uint32_t h) { Raw *r = raw(h); return r ? (r->lr->sizes.flip & 4 ? r->lr->sizes.width : r->lr->sizes.height) : 0; }
void cRAW_ReduceSize(uint32_t h, uint16_t w, uint16_t hh) { Raw *r = raw(h); if (r) r->boxWidth = w, r->boxHeight = hh; }
void cRAW_SetAutoWB(uint32_t h) { Raw *r = raw(h); if (r) r->autoWB = 1, r->neutral = 0; }

void cRAW_SetCIECAM02Params(uint32_t h, double Yb, double La, int32_t surround)
{
    Raw *r = raw(h);
    if (r)
        r->Yb = Yb, r->La = La, r->surround = surround;
}

void cRAW_GetCIECAM02Params(uint32_t h, double *Yb, double *La, int32_t *surround)
{
    Raw *r = raw(h);
    *Yb = r ? r->Yb : 0, *La = r ? r->La : 0, *surround = r ? r->surround : 1;
}

void cRAW_SetContrastAdjustLimits(uint32_t h, uint8_t low, uint8_t high, double gamma)
{
    Raw *r = raw(h);
    if (r)
        r->low = low, r->high = high, r->gamma = gamma;
}

void cRAW_GetContrastAdjustLimits(uint32_t h, uint8_t *low, uint8_t *high, double *gamma)
{
    Raw *r = raw(h);
    *low = r ? r->low : 0, *high = r ? r->high : 0, *gamma = r ? r->gamma : 0;
}

void cRAW_CopySettings(uint32_t to, uint32_t from)
{
    Raw *d = raw(to), *s = raw(from);
    if (d && s)
    {
        d->method = s->method, d->temperature = s->temperature, d->boxWidth = s->boxWidth, d->boxHeight = s->boxHeight;
        d->autoWB = s->autoWB, d->neutral = s->neutral, memcpy(d->mul, s->mul, sizeof d->mul);
        d->Yb = s->Yb, d->La = s->La, d->surround = s->surround, d->low = s->low, d->high = s->high, d->gamma = s->gamma;
    }
}

/* The white balance multipliers and the rest of the settings, then LibRaw's development. */
static libraw_processed_image_t *process(Raw *r, int useCameraWB, int applyColorBalance, int applyGamma, int bits16)
{
    libraw_output_params_t *p = &r->lr->params;
    static const int quality[] = {0, 1, 3};
    p->user_qual = r->method >= 0 && r->method < 3 ? quality[r->method] : 3;
    p->use_camera_wb = useCameraWB && applyColorBalance;
    p->use_auto_wb = !useCameraWB && applyColorBalance && r->autoWB;
    p->output_bps = bits16 ? 16 : 8;
    p->no_auto_bright = 1;
    for (int i = 0; i < 4; i++)
        p->user_mul[i] = 0;
    if (!applyColorBalance)
        for (int i = 0; i < 4; i++)
            p->user_mul[i] = 1;
    else if (!useCameraWB && r->neutral)
        memcpy(p->user_mul, r->mul, sizeof r->mul);
    else if (!useCameraWB && !r->autoWB)
    {
        double mul[3];
        kelvin_mul(r, r->temperature ? r->temperature : 5000, mul);
        p->user_mul[0] = (float)mul[0], p->user_mul[1] = p->user_mul[3] = 1, p->user_mul[2] = (float)mul[2];
    }
    p->gamm[0] = applyGamma ? 0.45 : 1, p->gamm[1] = applyGamma ? 4.5 : 1; /* LibRaw's own curve, or none */
    int status = libraw_dcraw_process(r->lr), error = 0;
    return status == LIBRAW_SUCCESS ? libraw_dcraw_make_mem_image(r->lr, &error) : NULL;
}

/* Neutral grey where the square region lies: its mean colour, developed without white balance, sets
   the multipliers. */
uint32_t cRAW_SetNeutralFromRegion(uint32_t h, uint32_t row, uint32_t col, uint32_t edge)
{
    Raw *r = raw(h);
    if (!r || !edge)
        return 0;
    libraw_processed_image_t *im = process(r, 0, 0, 0, 1);
    double sum[3] = {0, 0, 0};
    int ok = im && row + edge <= im->height && col + edge <= im->width && im->colors == 3;
    for (uint32_t y = row; ok && y < row + edge; y++)
        for (uint32_t x = col; x < col + edge; x++)
            for (int c = 0; c < 3; c++)
                sum[c] += ((uint16_t *)im->data)[((size_t)y * im->width + x) * 3 + c];
    if (im)
        libraw_dcraw_clear_mem(im);
    if (!ok || sum[0] <= 0 || sum[2] <= 0)
        return 0;
    r->mul[0] = (float)(sum[1] / sum[0]), r->mul[1] = r->mul[3] = 1, r->mul[2] = (float)(sum[1] / sum[2]);
    r->neutral = 1, r->autoWB = 0;
    r->temperature = temperature_of(r, r->mul);
    return 1;
}

/* Camera settings LibRaw read, as an EXIF block. */
static void copy_metadata(Raw *r, MagickWand *w)
{
    extern uint32_t cEXIF_PutMake(uint32_t, const uint16_t *), cEXIF_PutModel(uint32_t, const uint16_t *);
    extern uint32_t cEXIF_PutISOSpeed(uint32_t, int16_t), cEXIF_PutExposureTime(uint32_t, double);
    extern uint32_t cEXIF_PutFNumber(uint32_t, double), cEXIF_PutFocalLength(uint32_t, double);
    extern uint32_t cEXIF_PutDateTimeOriginal(uint32_t, const uint16_t *);
    extern void cDestroyEXIF(uint32_t);
    uint32_t e = pip_exif_new(NULL, 0);
    uint16_t *make = pip_bstr(r->lr->idata.make), *model = pip_bstr(r->lr->idata.model);
    cEXIF_PutMake(e, make), cEXIF_PutModel(e, model);
    pip_bstr_free(make), pip_bstr_free(model);
    if (r->lr->other.iso_speed > 0)
        cEXIF_PutISOSpeed(e, (int16_t)r->lr->other.iso_speed);
    if (r->lr->other.shutter > 0)
        cEXIF_PutExposureTime(e, r->lr->other.shutter);
    if (r->lr->other.aperture > 0)
        cEXIF_PutFNumber(e, r->lr->other.aperture);
    if (r->lr->other.focal_len > 0)
        cEXIF_PutFocalLength(e, r->lr->other.focal_len);
    if (r->lr->other.timestamp > 0)
    {
        char date[32];
        time_t t = r->lr->other.timestamp;
        strftime(date, sizeof date, "%Y:%m:%d %H:%M:%S", localtime(&t));
        uint16_t *d = pip_bstr(date);
        cEXIF_PutDateTimeOriginal(e, d);
        pip_bstr_free(d);
    }
    size_t size;
    unsigned char *data = pip_exif_save(e, &size);
    if (data)
        MagickSetImageProfile(w, "exif", data, size);
    free(data);
    cDestroyEXIF(e);
}

/* Develops the raw into the session's image: reduced to the box, its contrast stretched by the limits. */
static uint32_t develop(Session *s, Raw *r, int useCameraWB, int copyMetadata, int applyColorBalance, int applyGamma)
{
    libraw_processed_image_t *im = process(r, useCameraWB, applyColorBalance, applyGamma, s->load16);
    if (!im || im->type != LIBRAW_IMAGE_BITMAP)
    {
        pip_error(s, "Develop: LibRaw could not develop the image.");
        if (im)
            libraw_dcraw_clear_mem(im);
        return 0;
    }
    MagickWand *w = NewMagickWand();
    MagickConstituteImage(w, im->width, im->height, im->colors == 1 ? "I" : "RGB", im->bits == 16 ? ShortPixel : CharPixel, im->data);
    MagickSetImageDepth(w, im->bits);
    libraw_dcraw_clear_mem(im);
    if (r->boxWidth && r->boxHeight)
    {
        double scale = fmin((double)r->boxWidth / MagickGetImageWidth(w), (double)r->boxHeight / MagickGetImageHeight(w));
        if (scale < 1)
            MagickResizeImage(w, (size_t)fmax(1, MagickGetImageWidth(w) * scale), (size_t)fmax(1, MagickGetImageHeight(w) * scale), LanczosFilter, 1);
    }
    if (r->low || r->high || r->gamma != 1)
    {
        double n = (double)MagickGetImageWidth(w) * MagickGetImageHeight(w);
        MagickContrastStretchImage(w, n * r->low / 100, n * (100 - r->high) / 100);
        if (r->gamma > 0 && r->gamma != 1)
            MagickGammaImage(w, r->gamma);
    }
    if (copyMetadata)
        copy_metadata(r, w);
    pip_replace(s, w);
    s->hasRect = 0, free(s->opMask), s->opMask = NULL; /* a new image comes with no selection */
    s->format = r->lr->idata.dng_version ? 70 : 59; /* DNG, else RAW */
    s->originalWidth = (uint32_t)(r->lr->sizes.flip & 4 ? r->lr->sizes.height : r->lr->sizes.width);
    s->originalHeight = (uint32_t)(r->lr->sizes.flip & 4 ? r->lr->sizes.width : r->lr->sizes.height);
    s->pageCount = 1;
    s->imageTemperature = r->temperature;
    return 1;
}

void cDevelopCameraRaw(uint32_t session, uint32_t h, uint32_t useCameraWB, uint32_t copyMetadata, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_session(session);
    Raw *r = raw(h);
    if (!s || !r)
        return;
    r->developCb = cb, r->developArg = arg;
    develop(s, r, useCameraWB, copyMetadata, s->rawBalance, s->rawGamma);
    r->developCb = NULL;
}

/* A raw file loaded through a session: its settings choose how it is developed. */
uint32_t pip_load_raw(Session *s, const char *name, ProgressCallback cb, uint32_t arg)
{
    const char *error = NULL;
    Raw *r = open_raw(name, s->rawMethod, cb, arg, &error);
    if (!r)
    {
        pip_error(s, "%s: %s", name, error);
        return 0;
    }
    if (s->rawTemperature)
        r->temperature = s->rawTemperature;
    uint32_t ok = develop(s, r, !s->rawTemperature, 1, s->rawBalance, s->rawGamma);
    close_raw(r);
    return ok;
}

void cSetRawColorTemperature(uint32_t h, uint16_t t) { Session *s = pip_session(h); if (s) s->rawTemperature = t; }
void cSetRawInterpolationMethod(uint32_t h, int32_t m) { Session *s = pip_session(h); if (s) s->rawMethod = m; }
void cUseCIECAM02(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->useCIECAM02 = v != 0; }
void cSetGeneralRawParams(uint32_t h, uint32_t balance, uint32_t gamma) { Session *s = pip_session(h); if (s) s->rawBalance = balance != 0, s->rawGamma = gamma != 0; }
uint16_t cGetImageColorTemperature(uint32_t h) { Session *s = pip_image(h); return s ? s->imageTemperature : 0; }

/* Vendor SDK settings: kept by the caller's objects, nothing here uses them. */
void cSetCanonCRWParams(uint32_t h, uint32_t sdk, uint32_t linear, uint32_t defaults, int16_t contrast, int16_t depth,
                        int16_t enhance, int16_t light, uint32_t noNoiseFilter)
{
    (void)h, (void)sdk, (void)linear, (void)defaults, (void)contrast, (void)depth, (void)enhance, (void)light, (void)noNoiseFilter;
}
void cSetKodakPDCParams(uint32_t h, const char *folder, int16_t light, uint32_t portrait, uint32_t accuracy, uint32_t gain, double exposure)
{
    (void)h, (void)folder, (void)light, (void)portrait, (void)accuracy, (void)gain, (void)exposure;
}
void cUseNikonSDK(uint32_t v) { (void)v; }
void cUseNEFSDKThumbnails(uint32_t h, uint32_t v) { (void)h, (void)v; }
