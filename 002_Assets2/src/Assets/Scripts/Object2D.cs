using UnityEngine;

public class Object2D : MonoBehaviour {
    private static Material iDefaultMaterial;
    public static Material defaultMaterial {
        get{ return iDefaultMaterial; } 
        set{ iDefaultMaterial = value; }
    }
    public static bool sizeAsViewport = false;

    // An image's size in world units, its pixels counted as FrameData counts them.
    protected static Vector2 WorldSize(ImageAttributes image) {
        return new Vector2(image.width * Camera.main.aspect * 5 / Screen.width, image.height * 5f / Screen.height);
    }
}
