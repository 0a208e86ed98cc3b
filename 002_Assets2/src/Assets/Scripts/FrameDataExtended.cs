/*
 * Animation entry: a frame index, that frame's name and a repeat count; tFrame holds the last
 * applied index.
 */
using UnityEngine;
using System;

[Serializable]
public class FrameDataExtended {
    public int frame;
    public string name;
    public int repeat;

    [HideInInspector] public bool tInitialized;
    [HideInInspector] public int tFrame;
}
