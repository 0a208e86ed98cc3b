/*
 * Texture offset animation with three behaviours. Scroll drifts the offset on each call, Wave
 * swings it along (x, y) by the cosine of an accumulating phase, and any other mode holds it at
 * zero. x, y and speed are stored per mode in sBackup, three floats per mode index, and are
 * restored when the mode changes.
 */
using UnityEngine;
using System;

[Serializable]
public class TFX {
    public TFXMode mode;
    public float x;
    public float y;
    public float speed;

    [HideInInspector] private float iXOffset;
    [HideInInspector] private float iYOffset;

    [HideInInspector] private float tTemporal;
    [HideInInspector] private TFXMode tCurrentMode;
    [HideInInspector] public float[] sBackup = new float[] { 0, 0, 0, 0, 0,1,0,0,1 };

    public float xOffset {
        get{ return iXOffset; }
    }
    public float yOffset {
        get{ return iYOffset; }
    }

    public void UpdateValues(){
        // A mode's slots start at its mode index times 3, so index 1 uses sBackup[3..5]. On a mode
        // change, the new mode's values are restored and the offsets and phase are reset.
        int fIndex = (int)tCurrentMode*3;
        if (tCurrentMode != mode){
            tCurrentMode = mode;
            fIndex = (int)mode*3;

            //Restore previous setting
            x = sBackup[fIndex];
            y = sBackup[fIndex+1];
            speed = sBackup[fIndex+2];

            iXOffset = 0;
            iYOffset = 0;

            tTemporal = 0;
        }

        switch (mode){
        case TFXMode.Scroll:
            float velocity = speed * Time.smoothDeltaTime;
            iXOffset -= x * velocity;
            iYOffset -= y * velocity;
            break;
        case TFXMode.Wave:
            tTemporal += speed * Time.smoothDeltaTime;

            float tCos = Mathf.Cos(tTemporal);
            iXOffset = tCos * x; 
            iYOffset = tCos * y; 
            break;
        default:
            iXOffset = 0;
            iYOffset = 0;

            x = 0;
            y = 0;
            speed = 0;
            break;
        }
        sBackup[fIndex] = x;
        sBackup[fIndex+1] = y;
        sBackup[fIndex+2] = speed;
    }
}
