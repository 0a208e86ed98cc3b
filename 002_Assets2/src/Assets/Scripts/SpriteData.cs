/*
 * Shows one frame of a sprite sheet by swapping the child MeshFilter's shared mesh, and the
 * MeshCollider's, and plays animations by stepping frameNumber. Update and NormalUpdate decide
 * frameNumber, and LateUpdate applies it by comparing against sFrameNumber. Outside the editor,
 * meshes are built once in Set and afterwards only swapped. In the editor, edits to the frames
 * copies, frameName and animation entries are written back into sFrames, and the current frame's
 * mesh is rebuilt. Set, called from Start, caches the child components that later calls use.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
[System.Serializable]
public class SpriteData : MonoBehaviour {
    public int frameNumber;
    public string frameName;
    public FrameDataExpanded[] frames;

    [HideInInspector] public string sFrameName;
    /// <summary>
    /// -1 differs from any frame index, so the first LateUpdate treats the frame as changed.
    /// </summary>
    [HideInInspector] public int sFrameNumber = -1;
    [HideInInspector] public int sTilesWidth = 1;
    [HideInInspector] public int sTilesHeight = 1;
    [HideInInspector] public FrameData[] sFrames;

    [HideInInspector] private MeshFilter tGraphics;
    [HideInInspector] private MeshRenderer tRenderer;
    [HideInInspector] public MeshCollider tCollider;

    private Boolean tShow = true;

    public AnimationData[] animations;

    [HideInInspector] public bool isPlaying;
    private Boolean playing;
    private string playingAnimName;
    private int playingAnimNumber;
    private int playingFrame;
    /// <summary>
    /// PingPong direction: false plays the list forward, true plays it in reverse.
    /// </summary>
    private Boolean playingFlag;
    private float endTime;
    private float frameTime;
    public float duration;
    public float frameStep;
    public AnimationMode mode;
    private int[] playingFrames;

    private Boolean releaseBuild;

    /// <summary>
    /// Returns the index of the first animation with this name, or -1.
    /// </summary>
    public int Find(string name) {
        for (int i = 0; i < animations.Length; i++) {
            if (animations[i].name == name) {
                return i;
            }
        }
        return -1;
    }
    public void Play(int number) {
        AnimationData data = animations[number];
        // The expanded frame list is rebuilt only when the animation name changes. frameTime
        // starts at frameStep and playingFrame at -1, so the next NormalUpdate steps straight to
        // the first frame.
        if (data.name != playingAnimName) {
            playingFrames = data.GetFrames();
        }
        playingAnimName = data.name;
        playingAnimNumber = number;
        playing = true;
        duration = data.duration;
        frameStep = data.frameStep;
        mode = data.mode;
        frameTime = frameStep;
        playingFrame = -1;
        playingFlag = false;

        endTime = Time.time + duration;
    }
    /// <summary>
    /// Extends the current run by moving the end time; frame stepping is unaffected.
    /// </summary>
    public void AddDuration(float seconds) {
        duration += seconds;
        endTime += seconds;
    }
    public void Play(string name) {
        // The same name restarts the current animation from its first frame; an unknown name
        // leaves playback unchanged.
        if (name != playingAnimName) {
            for (int i = 0; i < animations.Length; i++) {
                if (animations[i].name == name) {
                    AnimationData data = animations[i];

                    if (playingAnimName != data.name) {
                        playingFrames = data.GetFrames();
                    }
                    playingAnimName = data.name;
                    playingAnimNumber = i;

                    playing = true;
                    duration = data.duration;
                    frameStep = data.frameStep;
                    mode = data.mode;
                    frameTime = frameStep;
                    playingFrame = -1;
                    playingFlag = false;

                    endTime = Time.time + duration;
                    break;
                }
            }
        } else {
            playing = true;
            duration = animations[playingAnimNumber].duration;
            frameStep = animations[playingAnimNumber].frameStep;
            mode = animations[playingAnimNumber].mode;
            frameTime = frameStep;
            playingFrame = -1;
            playingFlag = false;

            endTime = Time.time + duration;
        }
    }

    public void Show() {
        if (tShow) return;
        tShow = true;
        // Until Set caches the renderer, the first MeshRenderer on the object or its children is
        // used.
        if (tRenderer) {
            tRenderer.enabled = true;
        } else {
            ((MeshRenderer)GetComponentInChildren(typeof(MeshRenderer))).enabled = true;
        }
    }
    public Boolean Visible() {
        return tShow;
    }
    public void Hide() {
        if (!tShow) return;
        tShow = false;
        if (tRenderer) {
            tRenderer.enabled = false;
        } else {
            ((MeshRenderer)GetComponentInChildren(typeof(MeshRenderer))).enabled = false;
        }
    }

    /// <summary>
    /// Frees the meshes of every frame and drops the expanded frame list.
    /// </summary>
    public void DestroyData() {
        if (sFrames == null) return;
        for (int i = 0; i < sFrames.Length; i++) {
            sFrames[i].DestroyData();
        }

        playingFrames = null;
    }
    private void xOnDisable() {
        if (sFrames == null) return;
        for (int i = 0; i < sFrames.Length; i++) {
            sFrames[i].DestroyData();
        }
    }
    private void xOnEnable() {
        if (sFrames == null) return;
        for (int i = 0; i < sFrames.Length; i++) {
            sFrames[i].BuildMeshes(name);
        }
    }

    /// <summary>
    /// Creates both frame arrays with the same length. Initialize then copies names and handles
    /// from sFrames into the editable copies, which needs sFrames to be at least as long as frames.
    /// </summary>
    public void Allocate(int frames) {
        sFrames = new FrameData[frames];
        for (int i = 0; i < frames; i++) {
            sFrames[i] = new FrameData();
        }

        this.frames = new FrameDataExpanded[frames];
        for (int i = 0; i < frames; i++) {
            this.frames[i] = new FrameDataExpanded();
        }
    }
    public void Initialize() {
        for (int i = 0; i < frames.Length; i++) {
            frames[i].name = sFrames[i].name;
            frames[i].handleX = sFrames[i].handle.x;
            frames[i].handleY = sFrames[i].handle.y;
        }
    }

    public void Awake() {

    }
    public void Set() {
        // The screen scale must be current before any mesh is built.
        FrameData.UpdateScreenSize();

        tGraphics = (MeshFilter)GetComponentInChildren(typeof(MeshFilter));
        tRenderer = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
        tCollider = (MeshCollider)GetComponentInChildren(typeof(MeshCollider));
        tShow = tRenderer.enabled;

        if (sFrames == null) {
            return;
        }

        // Meshes are built for all frames when the first frame has none, so the first frame serves
        // as the marker.
        if (sFrames[0].rendererMesh == null) {
            for (int i = 0; i < sFrames.Length; i++) {
                sFrames[i].BuildMeshes(name);
            }
        }

        SetBuildedMesh();

        if (tCollider) {
            ActivateCollider();
        }
    }
    public void Start() {
        Set();
        releaseBuild = !Application.isEditor;
        if (sFrames == null) {
            return;
        }

        // In the editor, the editable copies are refreshed from sFrames over the indices both
        // arrays share.
        if (!releaseBuild) {
            int length = Mathf.Min(frames.Length, sFrames.Length);
            for (int i = 0; i < length; i++) {
                frames[i].name = sFrames[i].name;
                frames[i].handleX = sFrames[i].handle.x;
                frames[i].handleY = sFrames[i].handle.y;
            }
        }
    }
    public void Update() {
        if (releaseBuild) {
            NormalUpdate();
        } else {
            if (sFrames == null) return;

            DebugUpdate();
            //Se detecta un cambio en frameName
            if (frameName != sFrameName) {
                for (int i = 0; i < sFrames.Length; i++) {
                    if (sFrames[i].name == frameName) {
                        sFrameName = frameName;
                        frameNumber = i;
                        frameNumber = Mathf.Clamp(frameNumber, 0, frames.Length - 1);
                        sFrameNumber = -1;
                        break;
                    }
                }
                frameName = sFrameName;
            }

            NormalUpdate();
            // A changed frameNumber, whether from the inspector or from playback, is clamped and
            // its name shown in frameName.
            if (frameNumber != sFrameNumber) {
                frameNumber = Mathf.Clamp(frameNumber, 0, frames.Length - 1);
                frameName = sFrames[frameNumber].name;
            }
        }
    }
    public void LateUpdate() {
        if (sFrames == null) return;
        if (releaseBuild) {
            // In release builds the meshes already exist, so a change only swaps the renderer and
            // collider meshes.
            if (frameNumber != sFrameNumber) {
                sFrameNumber = frameNumber;
                tGraphics.sharedMesh = sFrames[frameNumber].rendererMesh;
                if (tCollider) ActivateCollider();
            }
        } else {
            // In the editor the new frame's mesh is rebuilt, since its handle or size may have
            // been edited.
            Boolean flag = frameNumber != sFrameNumber;
            sFrameNumber = frameNumber;
            sFrameName = frameName;

            if (flag) {
                sFrames[frameNumber].BuildMeshes(name);
                SetBuildedMesh();

                if (tCollider) ActivateCollider();
            }
        }
    }

    /// <summary>
    /// Handles at most one edit per call: the first frame whose name or handle differs in the
    /// editable copy is written into sFrames, and the display is refreshed. Animations receive the
    /// sprite frames on their first visit, so their entries rename the same FrameData objects.
    /// </summary>
    public void DebugUpdate() {
        int length = Mathf.Min(frames.Length, sFrames.Length);
        for (int i = 0; i < length; i++) {
            if (frames[i].name != sFrames[i].name) {
                sFrames[i].name = frames[i].name;
                DebugRefresh();
                return;
            } else if (frames[i].handleX != sFrames[i].handle.x || frames[i].handleY != sFrames[i].handle.y) {
                sFrames[i].handle.x = frames[i].handleX;
                sFrames[i].handle.y = frames[i].handleY;
                DebugRefresh();
                return;
            }
        }

        if (animations != null) {
            foreach (AnimationData animation in animations) {
                if (!animation.tInitialized) {
                    animation.tFrames = sFrames;
                    animation.tInitialized = true;
                }

                if (animation.CheckForChange()) {
                    DebugRefresh();
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Copies sFrames back into the editable copies and the animation entry names, then rebuilds
    /// and shows the current frame.
    /// </summary>
    public void DebugRefresh() {
        int length = Mathf.Min(frames.Length, sFrames.Length);
        for (int i = 0; i < length; i++) {
            frames[i].name = sFrames[i].name;
            frames[i].handleX = sFrames[i].handle.x;
            frames[i].handleY = sFrames[i].handle.y;
        }

        foreach (AnimationData animation in animations) {
            animation.Refresh();
        }

        frameName = sFrames[frameNumber].name;
        sFrames[frameNumber].BuildMeshes(name);
        SetBuildedMesh();
        if (tCollider) ActivateCollider();
    }

    public void NormalUpdate() {
        if (playing) {
            // At most one step is taken per call, and leftover time carries over. Example:
            // frameTime 0.05 plus a 0.1 s frame with frameStep 0.1 gives 0.15, so one step is
            // taken and 0.05 is left.
            frameTime += Time.deltaTime;
            if (frameTime >= frameStep) {
                frameTime -= frameStep;
                playingFrame++;

                int temp = 0;
                switch (mode) {
                    // Loop wraps around: with 3 frames, step 3 becomes step 0.
                    case AnimationMode.Loop: { 
                            if (playingFrame >= playingFrames.Length) {
                                playingFrame -= playingFrames.Length;
                            }
                            temp = playingFrame;
                            break;
                        }
                    // PingPong restarts at 1 and flips direction at each end, so 4 frames play
                    // indices 0, 1, 2, 3, 2, 1, 0, 1, 2, 3, and so on.
                    case AnimationMode.PingPong: {
                            if (playingFrame >= playingFrames.Length) {
                                if (playingFrames.Length == 1) {
                                    playingFrame = 0;
                                } else {
                                    playingFrame = 1;
                                }
                                playingFlag = !playingFlag;
                            }
                            if (playingFlag){
                                temp = playingFrames.Length - 1 - playingFrame;
                            }else{
                                temp = playingFrame;
                            }
                            break;
                        }
                    // Any other mode holds the last frame once it is reached.
                    default: {
                            if (playingFrame >= playingFrames.Length) {
                                playingFrame = playingFrames.Length - 1;
                            }
                            temp = playingFrame;
                            break;
                        }
                }

                frameNumber = playingFrames[temp];

                // A hidden sprite is shown again whenever playback steps a frame.
                if(!tShow) Show();
            }

            // Playback stops once endTime passes, and the last shown frame stays.
            if (Time.time >= endTime) {
                playing = false;
            }
        }
        isPlaying = playing;
    }
    public void SetFrameName(int frame, string name) {
        // Indices past the end are ignored.
        if (frame >= sFrames.Length) return;
        sFrames[frame].name = name;
    }
    /// <summary>
    /// Replaces the whole FrameData at that index, not only its collider data.
    /// </summary>
    public void SetCollider(int frame, FrameData collider) {
        sFrames[frame] = collider;
    }
    /// <summary>
    /// Both this method and SetBuildedMesh read frameNumber. The collider gets a null mesh when the
    /// frame has no collider geometry.
    /// </summary>
    public void ActivateCollider() {
        tCollider.sharedMesh = sFrames[frameNumber].colliderMesh;
    }
    public void SetBuildedMesh() {
        tGraphics.sharedMesh = sFrames[frameNumber].rendererMesh;
    }
}
