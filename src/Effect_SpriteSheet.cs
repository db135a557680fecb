/*
 * Shows one cell of a grid-divided texture by moving the renderer's main texture offset to match
 * target_index, in edit mode as well as play mode. The offset is recomputed only when target_index
 * changes.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
[Serializable]
public class Effect_SpriteSheet : MonoBehaviour
{
	public int divx = 3;
	public int divy = 3;
	public float target_index = 0;

	private float cur_index = -1;
    private Material mat;

	public virtual void Start()
	{
        if (Application.isPlaying)
            mat = renderer.material;
	}

	public virtual void OnDestroy()
	{
		if (Application.isPlaying)
			Destroy(mat);
	}
	
	public virtual void LateUpdate()
	{
        if (target_index != cur_index)
        {
            cur_index = target_index;
            Vector2 offset = new Vector2();
            // With divx 3 and divy 3, index 4 gives column 1 and row 1, so the offset is (0.333,
            // -0.333).
            offset.x = Mathf.Floor(cur_index % divx) / divx;
            offset.y = -Mathf.Floor(cur_index / divx) / divy;

            // In edit mode the shared material is changed, because no per-object copy was made in
            // Start.
            if (!Application.isPlaying)
                renderer.sharedMaterial.mainTextureOffset = offset;
            else
                mat.mainTextureOffset = offset;
        }
	}
}
