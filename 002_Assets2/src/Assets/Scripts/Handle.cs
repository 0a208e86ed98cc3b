/*
 * Pivot point kept within 0..1 on both axes. Update clamps the point and reports whether x or y
 * changed since its previous call. Because Set calls Update, a change made through Set is not
 * reported by the next Update.
 */
using UnityEngine;
using System;

[Serializable]
public class Handle {
    public float x = 0.5f;
    public float y = 0.5f;
    private float xMin = 0;
    private float yMin = 0;
    private float xMax = 1;
    private float yMax = 1;

    [HideInInspector] private float tX = 0.5f;
    [HideInInspector] private float tY = 0.5f;

    public bool Update() {
        Clamp();
        bool flag = x != tX || y != tY;
        tX = x;
        tY = y;
        return flag;
    }
    public void Set(float x, float y) {
        this.x = x;
        this.y = y;
        Update();
    }
    public void Set(Handle other) {
        this.x = other.x;
        this.y = other.y;
        Update();
    }

    private void Clamp() {
        x = Mathf.Clamp(x, xMin, xMax);
        y = Mathf.Clamp(y, yMin, yMax);
    }
}
