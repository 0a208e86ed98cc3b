/*
 * Image settings of a sprite: size, handle, texture effect and frame rectangles. Update returns
 * true when the size or the handle changed since the last call. On every call it also advances the
 * texture effect and applies the effect's offset to the material.
 */
using UnityEngine;
using System;

[Serializable]
public class ImageAttributes {
    [HideInInspector] public Material material;

    public int width = 100;
    public int height = 100;
    public Handle handle = new Handle ();
    public TFX effect = new TFX ();
    public Rect[] frames = new Rect[1];

    [HideInInspector] private int tWidth = 100;
    [HideInInspector] private int tHeight = 100;

    public bool Update() {
        bool flag = false;

        if (width != tWidth || height != tHeight) {
            flag = true;
            tWidth = width;
            tHeight = height;
        }

        if(handle.Update()) flag = true;
        effect.UpdateValues();

        UpdateTextureScale();
        return flag;
    }
    public void UpdateTextureScale() {
        // The default material is left unchanged. With scale 1 both computed offsets are 0.5, so
        // the material offset becomes the effect offset plus 1.
        if (material == Object2D.defaultMaterial) return;

        Vector2 tTextureScale = new Vector2(1, 1);

        float xOffset = tTextureScale.x * 0.5f - (tTextureScale.x - (int)tTextureScale.x);
        float yOffset = tTextureScale.y * 0.5f - (tTextureScale.y - (int)tTextureScale.y);

        material.mainTextureOffset = new Vector2(effect.xOffset + xOffset + 0.5f, effect.yOffset + yOffset + 0.5f);
        material.mainTextureScale = tTextureScale;
    }
}
