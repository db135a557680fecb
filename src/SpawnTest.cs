/*
 * Spawns a copy of a hidden template when the left mouse button is pressed, drags it at its screen
 * depth while the button is held, and can destroy it on release. The component also moves its own
 * transform. Each frame it first follows an action camera pose taken from named children of the
 * copy, then applies a decaying shake around cur_pos. End_BgBlackOut restores the color saved by
 * the most recent Start_BgBlackOut.
 */
using UnityEngine;
using System;
using DSModule.Scene;

[Serializable]
public class SpawnTest : MonoBehaviour
{
	public GameObject		spawn_target = null;
    public bool delete_at_up = true;
    public bool action_camera_test = true;

    private GameObject spawn_instance = null;
    
    private Vector3 last_pos;
    private float pick_depth;

    private Transform tr;
    private Vector3 cur_pos;
    private Vector3 shake_power = Vector3.zero;

    private bool action_camera = false;
    private Transform action_camera_pos;
    private Transform action_camera_target;
    private Vector3 action_start_pos;
    private Quaternion action_start_rot;

    public virtual void Awake()
    {
        tr = transform;
        cur_pos = tr.position;
    }

	public virtual void Start()
	{
        if (spawn_target == null)
            return;

        // Because the template is inactive, each clone starts inactive too and has to be activated
        // after Instantiate.
        spawn_target.gameObject.SetActive(false);
	}

	public virtual void Update()
	{
        if (Input.GetMouseButtonDown(0))
        {
            spawn_instance = Instantiate(spawn_target) as GameObject;
            spawn_instance.gameObject.SetActive(true);

            //Target the center of the game object
            pick_depth = Camera.main.WorldToScreenPoint(spawn_instance.transform.position).z;
            //Track the current mouse position
            last_pos = Input.mousePosition;
        }


        if (Input.GetMouseButton(0))
        {
            //Figure out the world-space point of the last and current mouse
            Vector3 last = Camera.main.ScreenToWorldPoint(new Vector3(last_pos.x, last_pos.y, pick_depth));
            Vector3 now = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, pick_depth));

            //Apply that to our transform
            if (spawn_instance != null)
                spawn_instance.transform.position += (now - last);
            last_pos = Input.mousePosition;
        }

        if (delete_at_up && Input.GetMouseButtonUp(0))
        {
            if (spawn_instance != null)
            {
                Destroy(spawn_instance);
                // Destroying the instance also ends the action camera, whose transforms belong to
                // the instance, and puts back the camera's pose.
                End_ActionCamera(null);
            }
        }

        Process_ActionCamera();
        Process_Shake();
	}
    public virtual void Process_Shake()
    {
        if (shake_power != Vector3.zero)
        {
            // Each frame the offset flips sign and shrinks by 1 - 10 * deltaTime, about 0.83 at 60
            // fps. At a deltaTime of 0.1 or more it drops to zero at once.
            float power_factor = 1 - Time.deltaTime * 10;
            if (power_factor < 0)
                power_factor = 0;
            shake_power = -shake_power * power_factor;

            if (shake_power.magnitude < 0.001f)
                shake_power = Vector3.zero;

            // The position is rebuilt from cur_pos every frame, so the shake never adds up to
            // drift.
            tr.position = cur_pos + tr.right * shake_power.x + tr.up * shake_power.y;
        }
        else
            tr.position = cur_pos;
    }

    public virtual void Process_ActionCamera()
    {
        if (!action_camera) return;

        Vector3 camera_dir = action_camera_target.position - action_camera_pos.position;
        Quaternion rot = Quaternion.LookRotation(camera_dir);
        tr.rotation = rot;
        tr.position = action_camera_pos.position;
        // Setting cur_pos here makes Process_Shake, which runs next, shake around the camera pose.
        cur_pos = action_camera_pos.position;
    }

    public virtual void Shake(Vector3 power)
    {
        shake_power += power;
    }

    public virtual Transform FindChild(Transform root_obj, string name)
    {
        // This returns the first match by exact name, with root_obj itself included, and by
        // default it skips inactive children.
        Transform[] all = root_obj.GetComponentsInChildren<Transform>();

        foreach (Transform t in all)
        {
            if (t.name == name)
                return t;
        }
        return null;
    }

    public virtual void Start_ActionCamera(object e)
    {
        if (!action_camera_test)
            return;

        // e must be an ActionCameraParam whose names refer to children of the spawned copy. If
        // either name is not found, the Camera01 pair is tried, then the Camera02 pair.
        ActionCameraParam cam_param = (ActionCameraParam)e;

        action_camera_pos = FindChild(spawn_instance.transform, cam_param.camera_pos);
        action_camera_target = FindChild(spawn_instance.transform, cam_param.camera_target);

        if (action_camera_pos == null || action_camera_target == null)
        {
            action_camera_pos = FindChild(spawn_instance.transform, "Camera01");
            action_camera_target = FindChild(spawn_instance.transform, "Camera01.Target");

            if (action_camera_pos == null || action_camera_target == null)
            {
                action_camera_pos = FindChild(spawn_instance.transform, "Camera02");
                action_camera_target = FindChild(spawn_instance.transform, "Camera02.Target");
            }
        }

        if (action_camera_pos == null || action_camera_target == null)
            return;

        action_camera = true;
        // End_ActionCamera restores this pose. A second Start while the camera is active would
        // save the action pose instead.
        action_start_pos = tr.position;
        action_start_rot = tr.rotation;
    }

    public virtual void End_ActionCamera(object e)
    {
        if (action_camera)
        {
            action_camera = false;
            // Resetting cur_pos stops Process_Shake from pulling the transform back to the last
            // action pose.
            tr.position = cur_pos = action_start_pos;
            tr.rotation = action_start_rot;
        }
    }

    private Color bg_color_back;

    public virtual void Start_BgBlackOut()
    {
        bg_color_back = Camera.main.backgroundColor;
        // Color times float scales all four channels, so alpha is halved too.
        Camera.main.backgroundColor = bg_color_back * 0.5f;
    }
    public virtual void End_BgBlackOut()
    {
        Camera.main.backgroundColor = bg_color_back;
    }
}
