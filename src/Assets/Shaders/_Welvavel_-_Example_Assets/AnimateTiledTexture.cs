/*
 * Animates a sprite sheet by scaling the main texture to one tile and stepping its offset through
 * the tiles. It changes sharedMaterial, so every renderer using that material animates too.
 */
using UnityEngine;
using System.Collections;

class AnimateTiledTexture : MonoBehaviour {
    public int columns = 2;
    public int rows = 2;
    public float framesPerSecond = 10f;
    int index = 0;

    // Use this for initialization
    void Start() {
        StartCoroutine(updateTiling());
        // set tile size
        Vector2 size = new Vector2(1f / columns, 1f / rows);
        GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", size);
    }

    IEnumerator updateTiling() {
        while (true) {
            // The index goes up before the offset is set, so the first tile shown is tile 1.
            index++;
            if (index >= rows * columns) index = 0;

            // x is the fractional part of index/columns and y is row/rows. With 2×2 tiles, index 3
            // gives (0.5, 0.5).
            Vector2 offset = new Vector2((float)index / columns - (index / columns), (float)(index / columns) / rows);

            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);

            yield return new WaitForSeconds(1f / framesPerSecond);
        }
    }
}
