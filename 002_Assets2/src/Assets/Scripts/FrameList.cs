/*
 * Holds frame rectangles, starting with one rectangle that covers the unit square.
 */
using UnityEngine;
using System;

[Serializable]
public class FrameList {
    public Rect[] rects;

    public FrameList() {
        rects = new Rect[] { new Rect(0,0,1,1) };
    }
}
