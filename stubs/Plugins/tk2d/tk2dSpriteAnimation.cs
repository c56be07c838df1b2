// Stand-in for 2D Toolkit's tk2dSpriteAnimation, tk2dSpriteAnimationClip, tk2dSpriteAnimationFrame,
// tk2dSpriteAnimator and tk2dAnimatedSprite.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    /// <summary>
    /// 2D Toolkit's clips also wrap with LoopSection, PingPong, RandomFrame, RandomLoop and Single;
    /// this stub has only Loop and Once.
    /// </summary>
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name = string.Empty;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        foreach (tk2dSpriteAnimationClip clip in clips)
        {
            if (clip != null && clip.name == name)
            {
                return clip;
            }
        }
        return null;
    }
}

// Plays one clip on a sprite: time in seconds, a clip lasts frames.Length / fps.
internal struct tk2dClipPlayback
{
    public tk2dSpriteAnimationClip clip;
    public float time;
    public float fps;
    public bool playing;

    public void Play(tk2dSpriteAnimationClip newClip, float clipStartTime, float overrideFps, tk2dBaseSprite sprite)
    {
        if (newClip == null)
        {
            return;
        }
        float newFps = overrideFps > 0 ? overrideFps : newClip.fps;
        if (newClip == clip && playing && clipStartTime == 0)
        {
            fps = newFps;
            return;
        }
        clip = newClip;
        time = clipStartTime;
        fps = newFps;
        playing = true;
        Advance(0, sprite);
    }

    public void Advance(float deltaTime, tk2dBaseSprite sprite)
    {
        if (!playing || clip == null)
        {
            return;
        }
        time += deltaTime;
        int count = clip.frames.Length;
        if (count == 0 || fps <= 0)
        {
            playing = false;
            return;
        }
        int frame = Mathf.FloorToInt(time * fps);
        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && time >= count / fps)
        {
            frame = count - 1;
            // A Once clip just stops on its last frame here; 2D Toolkit's animator also invokes
            // its AnimationCompleted callback, which this stub lacks.
            playing = false;
        }
        frame = ((frame % count) + count) % count;
        tk2dSpriteAnimationFrame f = clip.frames[frame];
        if (sprite != null && f != null)
        {
            sprite.SetSprite(f.spriteCollection != null ? f.spriteCollection : sprite.Collection, f.spriteId);
        }
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;
    public int DefaultClipId;
    private tk2dClipPlayback playback;

    public tk2dSpriteAnimationClip CurrentClip
    {
        get { return playback.clip; }
    }

    public float ClipTimeSeconds
    {
        get { return playback.time; }
    }

    public bool Playing
    {
        get { return playback.playing; }
    }

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return Library == null ? null : Library.GetClipByName(name);
    }

    public void Play()
    {
        tk2dSpriteAnimationClip clip = playback.clip;
        if (clip == null && Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
        {
            clip = Library.clips[DefaultClipId];
        }
        playback.playing = false;
        Play(clip, 0, -1);
    }

    public void Play(string name)
    {
        Play(GetClipByName(name), 0, -1);
    }

    public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
    {
        playback.Play(clip, clipStartTime, overrideFps, GetComponent<tk2dBaseSprite>());
    }

    void Update()
    {
        playback.Advance(Time.deltaTime, GetComponent<tk2dBaseSprite>());
    }
}

public class tk2dAnimatedSprite : tk2dSprite
{
    public tk2dSpriteAnimation anim;
    public int clipId;
    private tk2dClipPlayback playback;

    public bool Playing
    {
        get { return playback.playing; }
    }

    // Plays the clip chosen by clipId from clipStartTime seconds, restarting it if it is playing.
    public void Play(float clipStartTime)
    {
        if (anim != null && clipId >= 0 && clipId < anim.clips.Length)
        {
            playback.playing = false;
            playback.Play(anim.clips[clipId], clipStartTime, -1, this);
        }
    }

    void Update()
    {
        playback.Advance(Time.deltaTime, this);
    }
}
