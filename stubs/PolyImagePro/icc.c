/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): ICC profiles, checked with
   lcms2 and applied through MagickWand's profile operation (lcms2). */
#include "pip.h"
#include <lcms2.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int valid(const void *profile, uint32_t size)
{
    cmsHPROFILE p = profile && size ? cmsOpenProfileFromMem(profile, size) : NULL;
    if (p)
        cmsCloseProfile(p);
    return p != NULL;
}

/* Converts the image from its own profile (sRGB when it has none) to the profile. */
int pip_convert(MagickWand *w, const void *profile, size_t size, int32_t intent)
{
    static const RenderingIntent intents[] = {PerceptualIntent, RelativeIntent, SaturationIntent, AbsoluteIntent};
    size_t own = 0;
    unsigned char *embedded = MagickGetImageProfile(w, "icc", &own);
    MagickRelinquishMemory(embedded);
    if (!own)
    {
        cmsHPROFILE srgb = cmsCreate_sRGBProfile();
        cmsUInt32Number n = 0;
        cmsSaveProfileToMem(srgb, NULL, &n);
        void *bytes = malloc(n);
        cmsSaveProfileToMem(srgb, bytes, &n);
        cmsCloseProfile(srgb);
        MagickSetImageProfile(w, "icc", bytes, n);
        free(bytes);
    }
    MagickSetImageRenderingIntent(w, intent >= 0 && intent < 4 ? intents[intent] : PerceptualIntent);
    return MagickProfileImage(w, "icc", profile, size) == MagickTrue;
}

uint32_t cLoadICCProfile(uint32_t h, const unsigned char *profile, uint32_t size)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (!valid(profile, size))
    {
        pip_error(s, "Load ICC profile: not a valid profile.");
        return 0;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageProfile(w, "icc", profile, size);
    pip_replace(s, w);
    return 1;
}

uint32_t cGetImageICCProfile(uint32_t h, void **out)
{
    Session *s = pip_image(h);
    size_t size = 0;
    unsigned char *profile = s ? MagickGetImageProfile(s->wand, "icc", &size) : NULL;
    *out = size ? pip_safearray(profile, (uint32_t)size, 1) : NULL;
    MagickRelinquishMemory(profile);
    if (s && !size)
        pip_error(s, "The image has no ICC profile.");
    return size != 0;
}

uint32_t cApplyICCProfile(uint32_t h, const unsigned char *profile, uint32_t size, int32_t intent)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (!valid(profile, size))
    {
        pip_error(s, "Apply ICC profile: not a valid profile.");
        return 0;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    if (!pip_convert(w, profile, size, intent))
    {
        pip_wand_error(s, w, "Apply ICC profile");
        DestroyMagickWand(w);
        return 0;
    }
    pip_replace(s, w);
    return 1;
}

/* Shows on the output device how the proofing device would render the image: the image goes to the
   proofing profile, then from it to the output profile. */
uint32_t cApplyProofingProfile(uint32_t h, const unsigned char *output, uint32_t outputSize, int32_t intent,
                               const unsigned char *proofing, uint32_t proofingSize, int32_t proofingIntent)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (!valid(output, outputSize) || !valid(proofing, proofingSize))
    {
        pip_error(s, "Apply proofing profile: not a valid profile.");
        return 0;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    if (!pip_convert(w, proofing, proofingSize, proofingIntent) || !pip_convert(w, output, outputSize, intent))
    {
        pip_wand_error(s, w, "Apply proofing profile");
        DestroyMagickWand(w);
        return 0;
    }
    pip_replace(s, w);
    return 1;
}

/* The display goes through this profile (a file); an empty name or an unreadable file turns it off. */
void cSetAutoICCProfile(uint32_t h, const char *fileName)
{
    Session *s = pip_session(h);
    if (!s)
        return;
    free(s->displayProfile);
    s->displayProfile = NULL;
    s->displayProfileSize = 0;
    FILE *f = fileName && *fileName ? fopen(fileName, "rb") : NULL;
    if (!f)
        return;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    void *data = n > 0 ? malloc((size_t)n) : NULL;
    if (data && fread(data, 1, (size_t)n, f) == (size_t)n && valid(data, (uint32_t)n))
        s->displayProfile = data, s->displayProfileSize = (size_t)n;
    else
        free(data);
    fclose(f);
}
