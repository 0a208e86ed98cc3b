/*
 * Inspector-editable copy of a frame's name and handle, kept in step with FrameData by SpriteData.
 */
using UnityEngine;
using System;

[Serializable]
public class FrameDataExpanded {
    public string name;
    public float handleX;
    public float handleY;
}
