/* Stand-in for the native sound library sdlib_android (the SdSoundSystem_* entries that SEADMan.cs imports): it keeps a table of the data banks and sounds it is given and answers as they were set; no audio is played. */
#include <string.h>

#define SD_MAX_BANKS 1024
#define SD_MAX_SOUNDS 1024
/* No data is played, so a started sound lasts this many "does it exist" questions
   (SEADMan asks once a frame for each sound) and then ends, as a short sound would. */
#define SD_PLAY_POLLS 30

typedef struct {
	int used;
} SdBank;

typedef struct {
	int id;
	int bank;
	int started;
	int paused;
	int polls;
	float volume;
} SdSound;

static SdBank s_banks[SD_MAX_BANKS];
static SdSound s_sounds[SD_MAX_SOUNDS];
static int s_nextSoundId = 1;
static int s_suspended = 0;

/* Bank ids are 1..SD_MAX_BANKS; 0 means none. */
static int sd_add_bank(void)
{
	int i;
	for (i = 0; i < SD_MAX_BANKS; i++) {
		if (!s_banks[i].used) {
			s_banks[i].used = 1;
			return i + 1;
		}
	}
	return 0;
}

static SdBank *sd_bank(int bankId)
{
	if (bankId < 1 || bankId > SD_MAX_BANKS || !s_banks[bankId - 1].used) return 0;
	return &s_banks[bankId - 1];
}

/* Sound ids count up from 1 and are not reused; 0 means none. */
static SdSound *sd_sound(int soundId)
{
	int i;
	if (soundId == 0) return 0;
	for (i = 0; i < SD_MAX_SOUNDS; i++) {
		if (s_sounds[i].id == soundId) return &s_sounds[i];
	}
	return 0;
}

static void sd_clear(void)
{
	memset(s_banks, 0, sizeof(s_banks));
	memset(s_sounds, 0, sizeof(s_sounds));
	s_suspended = 0;
}

int SdSoundSystem_Create(const char *config)
{
	(void)config;
	sd_clear();
	return 0;
}

void SdSoundSystem_Release(void)
{
	sd_clear();
}

int SdSoundSystem_Suspend(void)
{
	s_suspended = 1;
	return 0;
}

int SdSoundSystem_Resume(void)
{
	s_suspended = 0;
	return 0;
}

void SdSoundSystem_StartTimerMSEC(int intervalTimeMSec, int priority)
{
	(void)intervalTimeMSec;
	(void)priority;
}

void SdSoundSystem_StartTimerVSYNC(int intervalTimeMSec, int priority)
{
	(void)intervalTimeMSec;
	(void)priority;
}

int SdSoundSystem_AddData(void *data)
{
	if (data == 0) return 0;
	return sd_add_bank();
}

int SdSoundSystem_AddStreamDataFromPath(const char *path)
{
	if (path == 0 || path[0] == '\0') return 0;
	return sd_add_bank();
}

int SdSoundSystem_AddStreamDataFromFile(const char *path)
{
	if (path == 0 || path[0] == '\0') return 0;
	return sd_add_bank();
}

int SdSoundSystem_RemoveData(int bankId)
{
	int i;
	SdBank *b = sd_bank(bankId);
	if (b == 0) return -1;
	b->used = 0;
	for (i = 0; i < SD_MAX_SOUNDS; i++) {
		if (s_sounds[i].id != 0 && s_sounds[i].bank == bankId) memset(&s_sounds[i], 0, sizeof(SdSound));
	}
	return 0;
}

int SdSoundSystem_CreateSound(int bankId, int soundIndex)
{
	int i;
	(void)soundIndex;
	if (sd_bank(bankId) == 0) return 0;
	for (i = 0; i < SD_MAX_SOUNDS; i++) {
		if (s_sounds[i].id == 0) {
			memset(&s_sounds[i], 0, sizeof(SdSound));
			s_sounds[i].id = s_nextSoundId++;
			s_sounds[i].bank = bankId;
			s_sounds[i].volume = 1.0f;
			return s_sounds[i].id;
		}
	}
	return 0;
}

int SdSoundSystem_SoundCtrl_Start(int soundId, int transTimeMSec)
{
	SdSound *s = sd_sound(soundId);
	(void)transTimeMSec;
	if (s == 0) return -1;
	s->started = 1;
	return 0;
}

void SdSoundSystem_SoundCtrl_Stop(int soundId, int transTimeMSec)
{
	SdSound *s = sd_sound(soundId);
	(void)transTimeMSec;
	if (s != 0) memset(s, 0, sizeof(SdSound));
}

int SdSoundSystem_SoundCtrl_IsExist(int soundId)
{
	SdSound *s = sd_sound(soundId);
	if (s == 0) return 0;
	if (s->started && !s->paused && !s_suspended) {
		s->polls++;
		if (s->polls > SD_PLAY_POLLS) {
			memset(s, 0, sizeof(SdSound));
			return 0;
		}
	}
	return 1;
}

void SdSoundSystem_SoundCtrl_SetPause(int soundId, int pauseOn, int transTimeMSec)
{
	SdSound *s = sd_sound(soundId);
	(void)transTimeMSec;
	if (s != 0) s->paused = pauseOn != 0;
}

int SdSoundSystem_SoundCtrl_IsPaused(int soundId)
{
	SdSound *s = sd_sound(soundId);
	return s != 0 && s->paused;
}

void SdSoundSystem_SoundCtrl_SetVolume(int soundId, float volume, int transTimeMSec)
{
	SdSound *s = sd_sound(soundId);
	(void)transTimeMSec;
	if (s != 0) s->volume = volume;
}

float SdSoundSystem_SoundCtrl_GetVolume(int soundId)
{
	SdSound *s = sd_sound(soundId);
	return s != 0 ? s->volume : 0.0f;
}

void SdSoundSystem_SoundCtrl_SetPitch(int soundId, float pitch, int transTimeMSec)
{
	(void)soundId;
	(void)pitch;
	(void)transTimeMSec;
}

void SdSoundSystem_SoundCtrl_SetPanning(int soundId, float panning, int transTimeMSec)
{
	(void)soundId;
	(void)panning;
	(void)transTimeMSec;
}

int SdSoundSystem_StopAllSounds(int transTimeMSec)
{
	(void)transTimeMSec;
	memset(s_sounds, 0, sizeof(s_sounds));
	return 0;
}

/* The loop flag is kept in the bank data, which is not read: no bank loops. */
int SdSoundSystem_BankCtrl_IsLoop(int bankId, int soundIndex)
{
	(void)bankId;
	(void)soundIndex;
	return 0;
}

int SdSoundSystem_SetAssetManagerFromJava(void *assetManager)
{
	(void)assetManager;
	return 0;
}
