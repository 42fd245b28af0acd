/*
 * Scales the background uniformly once at startup so a layout designed for a 750 by 1334 screen
 * fills other aspect ratios.
 */
using UnityEngine;

public class BackgroundMatchScreen : MonoBehaviour
{

    
        // Start is called before the first frame update
        void Start()
        {
        float designRatio = (750 * 1f) / 1334;
        float screenRatio = (Screen.width * 1f) / Screen.height;
        float scale = 1;
        // Larger ratio over smaller keeps scale at least 1; e.g. 1125x2436 gives 0.562/0.462 ≈
        // 1.22.
        if (screenRatio < designRatio)
        {
            scale = designRatio / screenRatio;
        }
        else
        {
            scale = screenRatio/designRatio;
        }
        gameObject.transform.localScale = new Vector2(scale, scale);
        
    }
}
