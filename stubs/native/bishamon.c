/* Stand-in for the native Bishamon effect library bm3es2-neon (the Bm* entries that BMPluginAndroid.cs imports): it keeps the handles it gives out and plays each effect for a fixed length; nothing is drawn. */
#include <string.h>

#define BM_MAX_HANDLES 4096
/* No effect data is read, so an effect runs this many updates (one second at 60 a second) and then finishes. */
#define BM_PLAY_UPDATES 60

enum { BM_NONE, BM_TEXTURE, BM_MODEL, BM_BINARY, BM_EFFECT };

typedef struct {
	int kind;
	int updates;
	int finished;
} BmHandle;

static BmHandle s_handles[BM_MAX_HANDLES];

static void *bm_new(int kind)
{
	int i;
	for (i = 0; i < BM_MAX_HANDLES; i++) {
		if (s_handles[i].kind == BM_NONE) {
			memset(&s_handles[i], 0, sizeof(BmHandle));
			s_handles[i].kind = kind;
			return &s_handles[i];
		}
	}
	return 0;
}

static BmHandle *bm_get(void *handle, int kind)
{
	BmHandle *h = (BmHandle *)handle;
	if (h < s_handles || h >= s_handles + BM_MAX_HANDLES || h->kind != kind) return 0;
	return h;
}

static void bm_release(void *handle, int kind)
{
	BmHandle *h = bm_get(handle, kind);
	if (h != 0) h->kind = BM_NONE;
}

int BmInitializeSystem(float max_generate_scale, int max_vertex_buffer_size)
{
	(void)max_generate_scale;
	(void)max_vertex_buffer_size;
	memset(s_handles, 0, sizeof(s_handles));
	return 1;
}

void BmFinalizeSystem(void)
{
	memset(s_handles, 0, sizeof(s_handles));
}

void BmSetAssetManager(void *assetManager)
{
	(void)assetManager;
}

void BmSetFrameParameter(int cameraNo, float timeSinceLevelLoad, const float *viewMtx, const float *projMtx, int cullingMask)
{
	(void)cameraNo;
	(void)timeSinceLevelLoad;
	(void)viewMtx;
	(void)projMtx;
	(void)cullingMask;
}

void *BmCreateTexture(const void *image_bytes, int image_size, int width, int height)
{
	(void)image_size;
	(void)width;
	(void)height;
	if (image_bytes == 0) return 0;
	return bm_new(BM_TEXTURE);
}

void *BmCreateModel(const unsigned char *image_bytes, unsigned int image_size)
{
	(void)image_size;
	if (image_bytes == 0) return 0;
	return bm_new(BM_MODEL);
}

void *BmCreateBinary(const unsigned char *image_bytes)
{
	if (image_bytes == 0) return 0;
	return bm_new(BM_BINARY);
}

void BmReleaseTexture(void *handle)
{
	bm_release(handle, BM_TEXTURE);
}

void BmReleaseModel(void *handle)
{
	bm_release(handle, BM_MODEL);
}

void BmReleaseBinary(void *handle)
{
	bm_release(handle, BM_BINARY);
}

/* Resources are registered by name for the renderer, which is not here: nothing looks the names up. */
void BmResourceRegisterTexture(const char *name, void *handle)
{
	(void)name;
	(void)handle;
}

void BmResourceRegisterModel(const char *name, void *handle)
{
	(void)name;
	(void)handle;
}

void BmResourceRegisterBmsln(const char *name, void *handle)
{
	(void)name;
	(void)handle;
}

void BmResourceUnregisterTexture(const char *name)
{
	(void)name;
}

void BmResourceUnregisterModel(const char *name)
{
	(void)name;
}

void BmResourceUnregisterBmsln(const char *name)
{
	(void)name;
}

void *BmCreateEffect(void *binary)
{
	if (bm_get(binary, BM_BINARY) == 0) return 0;
	return bm_new(BM_EFFECT);
}

void BmReleaseEffect(void *effect)
{
	bm_release(effect, BM_EFFECT);
}

/* Returns 0 once the effect has finished. */
int BmUpdateEffect(void *effect, float update_rate, int layer)
{
	BmHandle *h = bm_get(effect, BM_EFFECT);
	(void)update_rate;
	(void)layer;
	if (h == 0 || h->finished) return 0;
	h->updates++;
	if (h->updates >= BM_PLAY_UPDATES) h->finished = 1;
	return !h->finished;
}

void BmDrawEffect(void *effect, int cameraNo)
{
	(void)effect;
	(void)cameraNo;
}

int BmResetEffect(void *effect)
{
	BmHandle *h = bm_get(effect, BM_EFFECT);
	if (h == 0) return 0;
	h->updates = 0;
	h->finished = 0;
	return 1;
}

/* With no new particles, nothing is left to play. */
int BmStopGenerator(void *effect)
{
	BmHandle *h = bm_get(effect, BM_EFFECT);
	if (h == 0) return 0;
	h->finished = 1;
	return 1;
}

int BmIsFinishedEffect(void *effect)
{
	BmHandle *h = bm_get(effect, BM_EFFECT);
	return h == 0 || h->finished;
}

void BmSetMatrix(void *effect, const float *m)
{
	(void)effect;
	(void)m;
}

void BmSetOffsetPosition(void *effect, const float *offset)
{
	(void)effect;
	(void)offset;
}

void BmSetColorScale(void *effect, const float *rgba)
{
	(void)effect;
	(void)rgba;
}

void BmSetGenerateScale(void *effect, float generate_scale)
{
	(void)effect;
	(void)generate_scale;
}

void BmSetLight(void *effect, const float *dir, const float *rgba, const float *ambient_rgba)
{
	(void)effect;
	(void)dir;
	(void)rgba;
	(void)ambient_rgba;
}

void BmSetActivation(void *effect, int enable)
{
	(void)effect;
	(void)enable;
}
