using UnityEngine;

public class Object2D : MonoBehaviour {
    private static Material iDefaultMaterial;
    public static Material defaultMaterial {
        get{ return iDefaultMaterial; } 
        set{ iDefaultMaterial = value; }
    }
    public static bool sizeAsViewport = false;
}
