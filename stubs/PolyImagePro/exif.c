/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): EXIF objects, each field
   read and written through libexif. Objects are small numbers, an index into the table below. */
#include "pip.h"
#include <libexif/exif-data.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_EXIF 1024
static ExifData *objects[MAX_EXIF + 1];

static ExifData *object(uint32_t h)
{
    return h && h <= MAX_EXIF ? objects[h] : NULL;
}

/* A new object holding data (an APP1 payload from "Exif\0\0" on), or none when data is NULL. */
uint32_t pip_exif_new(const unsigned char *data, size_t size)
{
    for (uint32_t h = 1; h <= MAX_EXIF; h++)
        if (!objects[h])
        {
            ExifData *d = exif_data_new();
            exif_data_unset_option(d, EXIF_DATA_OPTION_IGNORE_UNKNOWN_TAGS);
            exif_data_unset_option(d, EXIF_DATA_OPTION_FOLLOW_SPECIFICATION);
            if (data)
                exif_data_load_data(d, data, (unsigned int)size);
            objects[h] = d;
            return h;
        }
    return 0;
}

/* The object as an APP1 payload ("Exif\0\0", then the TIFF structure); free() it. */
unsigned char *pip_exif_save(uint32_t h, size_t *size)
{
    ExifData *d = object(h);
    unsigned char *buf = NULL;
    unsigned int n = 0;
    if (d)
        exif_data_save_data(d, &buf, &n);
    *size = n;
    return buf;
}

uint32_t cNewEXIF(void) { return pip_exif_new(NULL, 0); }

void cDestroyEXIF(uint32_t h)
{
    if (object(h))
    {
        exif_data_unref(objects[h]);
        objects[h] = NULL;
    }
}

static ExifEntry *find(uint32_t h, ExifIfd ifd, ExifTag tag)
{
    ExifData *d = object(h);
    return d ? exif_content_get_entry(d->ifd[ifd], tag) : NULL;
}

/* A fresh entry of the format and count in place of any the tag had. */
static ExifEntry *replace(uint32_t h, ExifIfd ifd, ExifTag tag, ExifFormat format, unsigned long count)
{
    ExifData *d = object(h);
    if (!d)
        return NULL;
    ExifEntry *old = exif_content_get_entry(d->ifd[ifd], tag);
    if (old)
        exif_content_remove_entry(d->ifd[ifd], old);
    ExifEntry *e = exif_entry_new();
    e->tag = tag;
    e->format = format;
    e->components = count;
    e->size = exif_format_get_size(format) * count;
    e->data = calloc(1, e->size ? e->size : 1);
    exif_content_add_entry(d->ifd[ifd], e);
    exif_entry_unref(e);
    return e;
}

static double value(uint32_t h, ExifEntry *e, unsigned long i)
{
    ExifByteOrder o = exif_data_get_byte_order(object(h));
    const unsigned char *p = e->data + i * exif_format_get_size(e->format);
    switch (e->format)
    {
    case EXIF_FORMAT_SHORT: return exif_get_short(p, o);
    case EXIF_FORMAT_SSHORT: return exif_get_sshort(p, o);
    case EXIF_FORMAT_LONG: return exif_get_long(p, o);
    case EXIF_FORMAT_SLONG: return exif_get_slong(p, o);
    case EXIF_FORMAT_RATIONAL: { ExifRational r = exif_get_rational(p, o); return r.denominator ? (double)r.numerator / r.denominator : 0; }
    case EXIF_FORMAT_SRATIONAL: { ExifSRational r = exif_get_srational(p, o); return r.denominator ? (double)r.numerator / r.denominator : 0; }
    default: return *p;
    }
}

static void set_value(uint32_t h, ExifEntry *e, unsigned long i, double v)
{
    ExifByteOrder o = exif_data_get_byte_order(object(h));
    unsigned char *p = e->data + i * exif_format_get_size(e->format);
    uint32_t d = 1;
    while (fabs(v * d - round(v * d)) > 1e-9 && d < 1000000)
        d *= 10;
    switch (e->format)
    {
    case EXIF_FORMAT_SHORT: exif_set_short(p, o, (ExifShort)v); break;
    case EXIF_FORMAT_LONG: exif_set_long(p, o, (ExifLong)v); break;
    case EXIF_FORMAT_RATIONAL: { ExifRational r = {(ExifLong)round(v * d), d}; exif_set_rational(p, o, r); break; }
    case EXIF_FORMAT_SRATIONAL: { ExifSRational r = {(ExifSLong)round(v * d), (ExifSLong)d}; exif_set_srational(p, o, r); break; }
    default: *p = (unsigned char)v;
    }
}

/* Numbers: the component, or failure when the tag or the component is missing. */
static uint32_t get_number(uint32_t h, ExifIfd ifd, ExifTag tag, unsigned long i, double *v)
{
    ExifEntry *e = find(h, ifd, tag);
    *v = 0;
    if (!e || i >= e->components)
        return 0;
    *v = value(h, e, i);
    return 1;
}

static uint32_t put_numbers(uint32_t h, ExifIfd ifd, ExifTag tag, ExifFormat format, unsigned long n, const double *v)
{
    ExifEntry *e = replace(h, ifd, tag, format, n);
    for (unsigned long i = 0; e && i < n; i++)
        set_value(h, e, i, v[i]);
    return e != NULL;
}

/* Text: ASCII as it is; UNDEFINED versions ("0220"); ComponentConfiguration as digits; GPSVersion dotted. */
enum { TEXT, VERSION, DIGITS, DOTTED };

static uint32_t get_text(uint32_t h, ExifIfd ifd, ExifTag tag, int kind, uint16_t **out)
{
    ExifEntry *e = find(h, ifd, tag);
    char buf[1024] = "";
    if (e)
    {
        size_t n = e->size < sizeof buf - 1 ? e->size : sizeof buf - 1, k = 0;
        for (size_t i = 0; i < n; i++)
            if (kind == DOTTED)
                k += (size_t)snprintf(buf + k, sizeof buf - k, i ? ".%u" : "%u", e->data[i]);
            else
                buf[k++] = kind == DIGITS ? (char)('0' + e->data[i] % 10) : (char)e->data[i];
        buf[k] = 0;
        while (kind == TEXT && k && (buf[k - 1] == 0 || buf[k - 1] == ' '))
            buf[--k] = 0;
    }
    *out = pip_bstr(buf);
    return e != NULL;
}

static uint32_t put_text(uint32_t h, ExifIfd ifd, ExifTag tag, int kind, const uint16_t *in)
{
    char *text = pip_utf8(in ? in : (const uint16_t *)L"");
    size_t n = strlen(text);
    unsigned char bytes[64];
    size_t count = 0;
    if (kind == DOTTED)
        for (char *p = text; *p && count < sizeof bytes; p = strchr(p, '.') ? strchr(p, '.') + 1 : p + strlen(p))
            bytes[count++] = (unsigned char)atoi(p);
    else if (kind == DIGITS)
        for (; count < n && count < sizeof bytes; count++)
            bytes[count] = (unsigned char)(text[count] - '0');
    ExifFormat format = kind == TEXT ? EXIF_FORMAT_ASCII : kind == DOTTED ? EXIF_FORMAT_BYTE : EXIF_FORMAT_UNDEFINED;
    size_t size = kind == TEXT ? n + 1 : kind == VERSION ? n : count;
    ExifEntry *e = replace(h, ifd, tag, format, size);
    if (e)
        memcpy(e->data, kind == TEXT || kind == VERSION ? (unsigned char *)text : bytes, size);
    free(text);
    return e != NULL;
}

static uint32_t get_bytes(uint32_t h, ExifIfd ifd, ExifTag tag, void **out)
{
    ExifEntry *e = find(h, ifd, tag);
    *out = e ? pip_safearray(e->data, e->size, 1) : NULL;
    return e != NULL;
}

static uint32_t put_bytes(uint32_t h, ExifIfd ifd, ExifTag tag, const unsigned char *data, uint32_t length)
{
    ExifEntry *e = replace(h, ifd, tag, EXIF_FORMAT_UNDEFINED, length);
    if (e && length)
        memcpy(e->data, data, length);
    return e != NULL;
}

#define IFD0 EXIF_IFD_0
#define EXIF EXIF_IFD_EXIF
#define GPS EXIF_IFD_GPS
#define INTEROP EXIF_IFD_INTEROPERABILITY

#define TEXT_FIELD(Name, ifd, tag, kind)                                                                   \
    uint32_t cEXIF_Get##Name(uint32_t h, uint16_t **v) { return get_text(h, ifd, (ExifTag)tag, kind, v); } \
    uint32_t cEXIF_Put##Name(uint32_t h, const uint16_t *v) { return put_text(h, ifd, (ExifTag)tag, kind, v); }

#define NUMBER_FIELD(Name, type, ifd, tag, format)                                                       \
    uint32_t cEXIF_Get##Name(uint32_t h, type *v)                                                        \
    {                                                                                                    \
        double d;                                                                                        \
        uint32_t ok = get_number(h, ifd, (ExifTag)tag, 0, &d);                                           \
        *v = (type)d;                                                                                    \
        return ok;                                                                                       \
    }                                                                                                    \
    uint32_t cEXIF_Put##Name(uint32_t h, type v)                                                         \
    {                                                                                                    \
        double d = v;                                                                                    \
        return put_numbers(h, ifd, (ExifTag)tag, format, 1, &d);                                         \
    }

#define BYTES_FIELD(Name, ifd, tag)                                                                       \
    uint32_t cEXIF_Get##Name(uint32_t h, void **v) { return get_bytes(h, ifd, (ExifTag)tag, v); }         \
    uint32_t cEXIF_Put##Name(uint32_t h, const unsigned char *v, uint32_t n) { return put_bytes(h, ifd, (ExifTag)tag, v, n); }

#define TRIPLE_FIELD(Name, ifd, tag)                                                                      \
    uint32_t cEXIF_Get##Name(uint32_t h, double *a, double *b, double *c)                                 \
    {                                                                                                     \
        return get_number(h, ifd, (ExifTag)tag, 0, a) & get_number(h, ifd, (ExifTag)tag, 1, b) &         \
               get_number(h, ifd, (ExifTag)tag, 2, c);                                                    \
    }                                                                                                     \
    uint32_t cEXIF_Put##Name(uint32_t h, double a, double b, double c)                                    \
    {                                                                                                     \
        double v[3] = {a, b, c};                                                                          \
        return put_numbers(h, ifd, (ExifTag)tag, EXIF_FORMAT_RATIONAL, 3, v);                             \
    }

TEXT_FIELD(ImageDescription, IFD0, 0x010e, TEXT)
TEXT_FIELD(Make, IFD0, 0x010f, TEXT)
TEXT_FIELD(Model, IFD0, 0x0110, TEXT)
TEXT_FIELD(Software, IFD0, 0x0131, TEXT)
TEXT_FIELD(DateTime, IFD0, 0x0132, TEXT)
TEXT_FIELD(Artist, IFD0, 0x013b, TEXT)
TEXT_FIELD(CopyrightNotice, IFD0, 0x8298, TEXT)
TEXT_FIELD(DateTimeOriginal, EXIF, 0x9003, TEXT)
TEXT_FIELD(DateTimeDigitized, EXIF, 0x9004, TEXT)
TEXT_FIELD(SubsecTime, EXIF, 0x9290, TEXT)
TEXT_FIELD(SubsecTimeOriginal, EXIF, 0x9291, TEXT)
TEXT_FIELD(SubsecTimeDigitized, EXIF, 0x9292, TEXT)
TEXT_FIELD(RelatedSoundFile, EXIF, 0xa004, TEXT)
TEXT_FIELD(ImageUniqueID, EXIF, 0xa420, TEXT)
TEXT_FIELD(SpectralSensitivity, EXIF, 0x8824, TEXT)
TEXT_FIELD(InteropIndex, INTEROP, 0x0001, TEXT)
TEXT_FIELD(InteropFileFormat, INTEROP, 0x1000, TEXT)
TEXT_FIELD(GPSLatitudeRef, GPS, 0x01, TEXT)
TEXT_FIELD(GPSLongitudeRef, GPS, 0x03, TEXT)
TEXT_FIELD(GPSSatellites, GPS, 0x08, TEXT)
TEXT_FIELD(GPSStatus, GPS, 0x09, TEXT)
TEXT_FIELD(GPSMeasureMode, GPS, 0x0a, TEXT)
TEXT_FIELD(GPSSpeedRef, GPS, 0x0c, TEXT)
TEXT_FIELD(GPSTrackRef, GPS, 0x0e, TEXT)
TEXT_FIELD(GPSImgDirectionRef, GPS, 0x10, TEXT)
TEXT_FIELD(GPSMapDatum, GPS, 0x12, TEXT)
TEXT_FIELD(GPSDestLatitudeRef, GPS, 0x13, TEXT)
TEXT_FIELD(GPSDestLongitudeRef, GPS, 0x15, TEXT)
TEXT_FIELD(GPSDestBearingRef, GPS, 0x17, TEXT)
TEXT_FIELD(GPSDestDistanceRef, GPS, 0x19, TEXT)
TEXT_FIELD(GPSDateStamp, GPS, 0x1d, TEXT)
TEXT_FIELD(EXIF_Version, EXIF, 0x9000, VERSION)
TEXT_FIELD(InteropVersion, INTEROP, 0x0002, VERSION)
TEXT_FIELD(ComponentConfiguration, EXIF, 0x9101, DIGITS)
TEXT_FIELD(GPSVersion, GPS, 0x00, DOTTED)

NUMBER_FIELD(Orientation, int16_t, IFD0, 0x0112, EXIF_FORMAT_SHORT)
NUMBER_FIELD(ResolutionUnits, int16_t, IFD0, 0x0128, EXIF_FORMAT_SHORT)
NUMBER_FIELD(YCbCrPositioning, int16_t, IFD0, 0x0213, EXIF_FORMAT_SHORT)
NUMBER_FIELD(ExposureProgram, int16_t, EXIF, 0x8822, EXIF_FORMAT_SHORT)
NUMBER_FIELD(ISOSpeed, int16_t, EXIF, 0x8827, EXIF_FORMAT_SHORT)
NUMBER_FIELD(LightSource, int16_t, EXIF, 0x9208, EXIF_FORMAT_SHORT)
NUMBER_FIELD(Flash, int16_t, EXIF, 0x9209, EXIF_FORMAT_SHORT)
NUMBER_FIELD(FocalPlaneResolutionUnit, int16_t, EXIF, 0xa210, EXIF_FORMAT_SHORT)
NUMBER_FIELD(SensingMethod, int16_t, EXIF, 0xa217, EXIF_FORMAT_SHORT)
NUMBER_FIELD(FileSource, int16_t, EXIF, 0xa300, EXIF_FORMAT_UNDEFINED)
NUMBER_FIELD(SceneType, int16_t, EXIF, 0xa301, EXIF_FORMAT_UNDEFINED)
NUMBER_FIELD(CustomRendered, int16_t, EXIF, 0xa401, EXIF_FORMAT_SHORT)
NUMBER_FIELD(ExposureMode, int16_t, EXIF, 0xa402, EXIF_FORMAT_SHORT)
NUMBER_FIELD(WhiteBalance, int16_t, EXIF, 0xa403, EXIF_FORMAT_SHORT)
NUMBER_FIELD(FocalLengthIn35mmFilm, int16_t, EXIF, 0xa405, EXIF_FORMAT_SHORT)
NUMBER_FIELD(SceneCaptureType, int16_t, EXIF, 0xa406, EXIF_FORMAT_SHORT)
NUMBER_FIELD(GainControl, int16_t, EXIF, 0xa407, EXIF_FORMAT_SHORT)
NUMBER_FIELD(Contrast, int16_t, EXIF, 0xa408, EXIF_FORMAT_SHORT)
NUMBER_FIELD(Saturation, int16_t, EXIF, 0xa409, EXIF_FORMAT_SHORT)
NUMBER_FIELD(Sharpness, int16_t, EXIF, 0xa40a, EXIF_FORMAT_SHORT)
NUMBER_FIELD(SubjectDistanceRange, int16_t, EXIF, 0xa40c, EXIF_FORMAT_SHORT)
NUMBER_FIELD(GPSAltitudeRef, int16_t, GPS, 0x05, EXIF_FORMAT_BYTE)
NUMBER_FIELD(GPSDifferential, int16_t, GPS, 0x1e, EXIF_FORMAT_SHORT)

NUMBER_FIELD(ColorSpace, int32_t, EXIF, 0xa001, EXIF_FORMAT_SHORT)
NUMBER_FIELD(PixelXDimension, int32_t, EXIF, 0xa002, EXIF_FORMAT_LONG)
NUMBER_FIELD(PixelYDimension, int32_t, EXIF, 0xa003, EXIF_FORMAT_LONG)
NUMBER_FIELD(InteropWidth, int32_t, INTEROP, 0x1001, EXIF_FORMAT_LONG)
NUMBER_FIELD(InteropHeight, int32_t, INTEROP, 0x1002, EXIF_FORMAT_LONG)

NUMBER_FIELD(XResolution, double, IFD0, 0x011a, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(YResolution, double, IFD0, 0x011b, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(ExposureTime, double, EXIF, 0x829a, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(FNumber, double, EXIF, 0x829d, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(CompressedBitsPerPixel, double, EXIF, 0x9102, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(ShutterSpeed, double, EXIF, 0x9201, EXIF_FORMAT_SRATIONAL)
NUMBER_FIELD(BrightnessValue, double, EXIF, 0x9203, EXIF_FORMAT_SRATIONAL)
NUMBER_FIELD(ExposureBiasValue, double, EXIF, 0x9204, EXIF_FORMAT_SRATIONAL)
NUMBER_FIELD(MaxApertureValue, double, EXIF, 0x9205, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(SubjectDistance, double, EXIF, 0x9206, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(FocalLength, double, EXIF, 0x920a, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(FlashEnergy, double, EXIF, 0x920b, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(FocalPlaneXResolution, double, EXIF, 0xa20e, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(FocalPlaneYResolution, double, EXIF, 0xa20f, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(ExposureIndex, double, EXIF, 0xa215, EXIF_FORMAT_RATIONAL)
/* The wrapper documents SubjectDistanceMax under tag 0xa215, which it shares with ExposureIndex. */
NUMBER_FIELD(SubjectDistanceMax, double, EXIF, 0xa215, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(DigitalZoomRatio, double, EXIF, 0xa404, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(Gamma, double, EXIF, 0xa500, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(GPSAltitude, double, GPS, 0x06, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(GPSDOP, double, GPS, 0x0b, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(GPSSpeed, double, GPS, 0x0d, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(GPSTrack, double, GPS, 0x0f, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(GPSImgDirection, double, GPS, 0x11, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(GPSDestBearing, double, GPS, 0x18, EXIF_FORMAT_RATIONAL)
NUMBER_FIELD(GPSDestDistance, double, GPS, 0x1a, EXIF_FORMAT_RATIONAL)

BYTES_FIELD(OECF, EXIF, 0x8828)
BYTES_FIELD(MakerNote, EXIF, 0x927c)
BYTES_FIELD(UserComment, EXIF, 0x9286)
BYTES_FIELD(SpatialFrequencyResponse, EXIF, 0xa20c)
BYTES_FIELD(CFAPattern, EXIF, 0xa302)
BYTES_FIELD(DeviceSettingDescription, EXIF, 0xa40b)
BYTES_FIELD(GPSProcessingMethod, GPS, 0x1b)
BYTES_FIELD(GPSAreaInformation, GPS, 0x1c)

TRIPLE_FIELD(GPSLatitude, GPS, 0x02)
TRIPLE_FIELD(GPSLongitude, GPS, 0x04)
TRIPLE_FIELD(GPSTimeStamp, GPS, 0x07)
TRIPLE_FIELD(GPSDestLatitude, GPS, 0x14)
TRIPLE_FIELD(GPSDestLongitude, GPS, 0x16)
TRIPLE_FIELD(YCbCrCoefficients, IFD0, 0x0211)

/* ApertureValue (0x9202) is stored in APEX units, 2 log2 of the f-number the wrapper hands in and out. */
uint32_t cEXIF_GetApertureValue(uint32_t h, double *v)
{
    uint32_t ok = get_number(h, EXIF, 0x9202, 0, v);
    *v = ok ? pow(2, *v / 2) : 0;
    return ok;
}

uint32_t cEXIF_PutApertureValue(uint32_t h, double v)
{
    double apex = v > 0 ? 2 * log2(v) : 0;
    return put_numbers(h, EXIF, 0x9202, EXIF_FORMAT_RATIONAL, 1, &apex);
}

uint32_t cEXIF_GetWhitePoint(uint32_t h, double *x, double *y)
{
    return get_number(h, IFD0, 0x013e, 0, x) & get_number(h, IFD0, 0x013e, 1, y);
}

uint32_t cEXIF_PutWhitePoint(uint32_t h, double x, double y)
{
    double v[2] = {x, y};
    return put_numbers(h, IFD0, 0x013e, EXIF_FORMAT_RATIONAL, 2, v);
}

uint32_t cEXIF_GetPrimaryChromaticities(uint32_t h, double *rx, double *ry, double *gx, double *gy, double *bx, double *by)
{
    double *out[6] = {rx, ry, gx, gy, bx, by};
    uint32_t ok = 1;
    for (int i = 0; i < 6; i++)
        ok &= get_number(h, IFD0, 0x013f, i, out[i]);
    return ok;
}

uint32_t cEXIF_PutPrimaryChromaticities(uint32_t h, double rx, double ry, double gx, double gy, double bx, double by)
{
    double v[6] = {rx, ry, gx, gy, bx, by};
    return put_numbers(h, IFD0, 0x013f, EXIF_FORMAT_RATIONAL, 6, v);
}

/* SubjectLocation (0xa214): X and Y, two shorts. */
static uint32_t put_location(uint32_t h, int i, int32_t v)
{
    double xy[2] = {0, 0};
    get_number(h, EXIF, 0xa214, 0, &xy[0]);
    get_number(h, EXIF, 0xa214, 1, &xy[1]);
    xy[i] = v;
    return put_numbers(h, EXIF, 0xa214, EXIF_FORMAT_SHORT, 2, xy);
}

static uint32_t get_int(uint32_t h, ExifIfd ifd, ExifTag tag, unsigned long i, int32_t *v)
{
    double d;
    uint32_t ok = get_number(h, ifd, tag, i, &d);
    *v = (int32_t)d;
    return ok;
}

uint32_t cEXIF_GetSubjectXLocation(uint32_t h, int32_t *v) { return get_int(h, EXIF, 0xa214, 0, v); }
uint32_t cEXIF_GetSubjectYLocation(uint32_t h, int32_t *v) { return get_int(h, EXIF, 0xa214, 1, v); }
uint32_t cEXIF_PutSubjectXLocation(uint32_t h, int32_t v) { return put_location(h, 0, v); }
uint32_t cEXIF_PutSubjectYLocation(uint32_t h, int32_t v) { return put_location(h, 1, v); }

/* SubjectArea (0x9214): a point (X, Y), a circle (X, Y, diameter) or a rectangle (X, Y, width, height). */
static uint32_t area(uint32_t h, unsigned long count, unsigned long i, int16_t *v)
{
    ExifEntry *e = find(h, EXIF, 0x9214);
    int32_t x = 0;
    uint32_t ok = e && (!count || e->components == count) && get_int(h, EXIF, 0x9214, i, &x);
    *v = (int16_t)x;
    return ok;
}

uint32_t cEXIF_GetSubjectAreaX(uint32_t h, int16_t *v) { return area(h, 0, 0, v); }
uint32_t cEXIF_GetSubjectAreaY(uint32_t h, int16_t *v) { return area(h, 0, 1, v); }
uint32_t cEXIF_GetSubjectAreaDiameter(uint32_t h, int16_t *v) { return area(h, 3, 2, v); }
uint32_t cEXIF_GetSubjectAreaWidth(uint32_t h, int16_t *v) { return area(h, 4, 2, v); }
uint32_t cEXIF_GetSubjectAreaHeight(uint32_t h, int16_t *v) { return area(h, 4, 3, v); }

uint32_t cEXIF_PutSubjectAreaCoords(uint32_t h, int16_t x, int16_t y)
{
    double v[2] = {x, y};
    return put_numbers(h, EXIF, 0x9214, EXIF_FORMAT_SHORT, 2, v);
}

uint32_t cEXIF_PutSubjectAreaCircle(uint32_t h, int16_t x, int16_t y, int16_t d)
{
    double v[3] = {x, y, d};
    return put_numbers(h, EXIF, 0x9214, EXIF_FORMAT_SHORT, 3, v);
}

uint32_t cEXIF_PutSubjectAreaRect(uint32_t h, int16_t x, int16_t y, int16_t w, int16_t hh)
{
    double v[4] = {x, y, w, hh};
    return put_numbers(h, EXIF, 0x9214, EXIF_FORMAT_SHORT, 4, v);
}

uint32_t cEXIF_GetBigEndian(uint32_t h, uint32_t *v)
{
    ExifData *d = object(h);
    *v = d && exif_data_get_byte_order(d) == EXIF_BYTE_ORDER_MOTOROLA;
    return d != NULL;
}

uint32_t cEXIF_PutBigEndian(uint32_t h, uint32_t v)
{
    ExifData *d = object(h);
    if (d)
        exif_data_set_byte_order(d, v ? EXIF_BYTE_ORDER_MOTOROLA : EXIF_BYTE_ORDER_INTEL);
    return d != NULL;
}

/* Where the maker note's data lies, counted from the TIFF header of the saved block. */
uint32_t cEXIF_GetMakerNoteOffset(uint32_t h, int32_t *v)
{
    ExifEntry *e = find(h, EXIF, 0x927c);
    *v = 0;
    if (!e || !e->size)
        return 0;
    size_t size;
    unsigned char *saved = pip_exif_save(h, &size);
    for (size_t i = 6; saved && i + e->size <= size; i++)
        if (memcmp(saved + i, e->data, e->size) == 0)
        {
            *v = (int32_t)(i - 6);
            break;
        }
    free(saved);
    return *v != 0;
}

/* The embedded thumbnail as a new session. */
uint32_t cEXIF_GetThumbnail(uint32_t h)
{
    ExifData *d = object(h);
    if (!d || !d->data || !d->size)
        return 0;
    uint32_t session = cNewSession();
    if (session && !cLoadDataEx(session, d->data, d->size, 0, "", 0, 0, 3, NULL, 0))
    {
        cDestroySession(session);
        session = 0;
    }
    return session;
}

/* Each field as name, separator, value; the items joined by the item separator. */
uint32_t cEXIF_GetAsString(uint32_t h, const uint16_t *nameSeparator, const uint16_t *itemSeparator, uint16_t **out)
{
    ExifData *d = object(h);
    if (!d)
    {
        *out = pip_bstr("");
        return 0;
    }
    char *ns = pip_utf8(nameSeparator ? nameSeparator : (const uint16_t *)L""), *is = pip_utf8(itemSeparator ? itemSeparator : (const uint16_t *)L"");
    size_t cap = 256, len = 0;
    char *text = calloc(1, cap), value[1024];
    for (int ifd = 0; ifd < EXIF_IFD_COUNT; ifd++)
        for (unsigned i = 0; i < d->ifd[ifd]->count; i++)
        {
            ExifEntry *e = d->ifd[ifd]->entries[i];
            const char *name = exif_tag_get_name_in_ifd(e->tag, (ExifIfd)ifd);
            char unknown[16];
            snprintf(unknown, sizeof unknown, "0x%04x", e->tag);
            exif_entry_get_value(e, value, sizeof value);
            size_t need = len + strlen(is) + strlen(name ? name : unknown) + strlen(ns) + strlen(value) + 1;
            if (need > cap)
                text = realloc(text, cap = need * 2);
            len += (size_t)sprintf(text + len, "%s%s%s%s", len ? is : "", name ? name : unknown, ns, value);
        }
    *out = pip_bstr(text);
    free(text);
    free(ns);
    free(is);
    return 1;
}
