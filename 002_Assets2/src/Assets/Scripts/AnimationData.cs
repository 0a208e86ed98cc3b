/*
 * Describes one animation as a list of frame entries that point into a shared array of sprite
 * frames, tFrames, and expands it into the frame index list used for playback. tFrames must be
 * assigned before Initialize, Refresh or CheckForChange runs. CheckForChange keeps each entry's
 * index, name and repeat count consistent with that array while the entries are edited.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimationData {
    public string name;
    public float duration;
    public float frameStep;
    public AnimationMode mode;
    public FrameDataExtended[] frames;

    [HideInInspector] public FrameData[] tFrames;
    [HideInInspector] public bool tInitialized;

    /// <summary>
    /// Expands each entry by its repeat count, using the last applied index tFrame: entries (tFrame
    /// 2, repeat 2) and (tFrame 5, repeat 1) give [2, 2, 5].
    /// </summary>
    public int[] GetFrames() {
        int length = 0;
        foreach (FrameDataExtended frame in frames) length += frame.repeat;

        int[] list = new int[length];
        length = 0;
        foreach (FrameDataExtended frame in frames) {
            for (int i = 0; i < frame.repeat; i++) {
                list[length] = frame.tFrame;
                length++;
            }
        }
        return list;
    }
    public void Initialize() {
        foreach (FrameDataExtended frame in frames) {
            frame.tFrame = frame.frame;
            frame.name = tFrames[frame.tFrame].name;
            frame.repeat = Mathf.Max(frame.repeat, 1);
            frame.tInitialized = true;
        }
        tInitialized = true;
    }
    public void Refresh() {
        foreach (FrameDataExtended frame in frames) frame.name = tFrames[frame.frame].name;
    }
    /// <summary>
    /// Entries are checked in order, and the check stops at the first entry whose name was edited;
    /// that name is written into the shared FrameData and the method returns true. An edited index
    /// instead takes the existing name of the chosen frame, and checking goes on.
    /// </summary>
    public bool CheckForChange() {
        foreach (FrameDataExtended frame in frames) {
            frame.repeat = Mathf.Max(frame.repeat, 1);

            if (!frame.tInitialized) {
                frame.tFrame = frame.frame;
                frame.name = tFrames[frame.tFrame].name;
                frame.tInitialized = true;
            }

            frame.frame = Mathf.Clamp (frame.frame, 0, tFrames.Length-1);
            FrameData data = tFrames[frame.frame];

            if (frame.frame != frame.tFrame) {
                frame.tFrame = frame.frame;
                frame.name = data.name;
            }
            else if (frame.name != data.name) {
                data.name = frame.name;
                return true;
            }
        }
        return false;
    }
}
