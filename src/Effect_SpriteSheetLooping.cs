/*
 * Steps through the cells of a grid-divided texture at a fixed interval by moving the main texture
 * offset of a per-object material copy. At the end of the grid it wraps to the first cell, or it
 * stays on the last cell once loop_limit loops are done.
 */
using UnityEngine;
using System;

[Serializable]
public class Effect_SpriteSheetLooping : MonoBehaviour
{
	public int divx = 3;
	public int divy = 3;
    public float interval_time = 0.05f;
	public int loop_limit;

    private float index = 0;
    private float next_time;
    private Material mat;
    private int loop_count;

	public virtual void Start()
	{
        float delay_time = 0;
        DelayStart delay_st = (DelayStart)GetComponent("DelayStart");
        if (delay_st != null)
            delay_time = delay_st.delay_time;

        // The first cell change waits for any DelayStart delay plus one interval.
        next_time = Time.time + delay_time + interval_time;
        mat = renderer.material;
        loop_count = 0;
	}

	public virtual void OnDestroy()
	{
		Destroy(mat);
	}
	
	public virtual void Update()
	{
        if (Time.time >= next_time)
        {
            Vector2 offset = new Vector2();
            // A loop_limit of zero loops forever, and a negative one never advances the index.
            if (loop_limit == 0 || (loop_limit > 0 && loop_count < loop_limit))
            {
                ++index;
                if (index >= divx * divy)
                {
                    ++loop_count;
                    if (loop_limit == 0 || loop_count < loop_limit)
                        index = 0;
                    else
                        index = divx * divy - 1;
                }
            }

            offset.x = Mathf.Floor(index % divx) / divx;
            offset.y = -Mathf.Floor(index / divx) / divy;
            mat.mainTextureOffset = offset;
            next_time = Time.time + interval_time;
        }
	}
}
