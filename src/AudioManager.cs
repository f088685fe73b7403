/*
 * Keeps a record of which sounds would be playing, with no audio at all. One-shot plays are only
 * logged. Looped sounds go into a static list that IsPlaying, PathOfCurrentLoopPlaying and
 * StopSound read or trim. A music loop first removes every earlier music entry, so the list holds
 * at most one. Mute and pause only set flags, and Play reads the mute flag just for its log line.
 */
using System.Collections.Generic;
using UnityEngine;

public enum SoundType
{
    SFX,
    MUSIC
}

// No sound device: keeps the state of what would play, nothing is heard.
public static class AudioManager
{
    private class Sound
    {
        public string Path;
        public SoundType Type;
    }

    private static readonly List<Sound> loops = new List<Sound>();
    private static bool muted;
    private static bool paused;

    public static bool IsMuted { get { return muted; } }
    public static bool IsPaused { get { return paused; } }

    public static void Play(string path, SoundType type = SoundType.SFX, float volume = 1f, Transform followTarget = null, bool randomPitch = false, bool ignorePause = false, bool ignoreListenerVolume = false, float minDistance = 0f, float maxDistance = 0f, float pitch = 1f)
    {
        Debug.Log("AudioManager: play " + path + (muted ? " (muted)" : ""));
    }

    public static void PlayLoop(string path, SoundType type, float volume = 1f, bool restart = false, float fadeIn = 0f)
    {
        // Returning here keeps the list free of duplicates and leaves a running loop untouched;
        // restart and fadeIn are not read.
        if (IsPlaying(path, type))
            return;
        // One music loop at a time.
        if (type == SoundType.MUSIC)
            loops.RemoveAll(s => s.Type == SoundType.MUSIC);
        loops.Add(new Sound { Path = path, Type = type });
        Debug.Log("AudioManager: loop " + path);
    }

    public static void StopSound(string name)
    {
        // Matches on the part after the last '/', or on the whole path when there is none, since
        // LastIndexOf then gives -1. Stopping "theme" removes both "music/theme" and "sfx/theme",
        // whatever their type.
        loops.RemoveAll(s => s.Path.Substring(s.Path.LastIndexOf('/') + 1) == name);
    }

    public static bool IsPlaying(string path, SoundType type)
    {
        return loops.Exists(s => s.Path == path && s.Type == type);
    }

    public static string PathOfCurrentLoopPlaying()
    {
        Sound music = loops.Find(s => s.Type == SoundType.MUSIC);
        return music == null ? string.Empty : music.Path;
    }

    public static void Pause()
    {
        paused = true;
    }

    public static void Resume()
    {
        paused = false;
    }

    public static void Mute()
    {
        muted = true;
    }

    public static void UnMute()
    {
        muted = false;
    }
}
