/*
 * Drives SpawnTest and the two sprite-sheet scripts against the stub by calling their lifecycle
 * methods directly. It checks material offsets, clone placement, camera pose and background
 * colour. Scene builds a camera and an effect target and runs Awake and Start. Frame sets the
 * mouse, runs one Update and returns the newest root object, which right after a press is the new
 * clone. Roots, Time, Input and Camera.main are statics that are never cleared, so objects and
 * values carry over between tests.
 */
using UnityEngine;
using DSModule.Scene;
using System.Linq;
using Xunit;

// One class, so that the tests, which share the stand-in's statics, never run in parallel.
public class EffectTests
{
	/// <summary>
	/// The camera's starting position; shake and the action camera must return to it.
	/// </summary>
	static readonly Vector3 rest = new Vector3(0, 0, -10);

	static SpawnTest Scene(params string[] nodes)
	{
		GameObject camera = new GameObject("Main Camera");
		Camera.main = camera.AddComponent<Camera>();
		camera.transform.position = rest;
		SpawnTest spawn = camera.AddComponent<SpawnTest>();
		spawn.spawn_target = new GameObject("Effect");
		foreach (string node in nodes)
			new GameObject(node).transform.parent = spawn.spawn_target.transform;
		spawn.Awake();
		spawn.Start();
		// Clears any button state left by an earlier test, so the next held Frame counts as a
		// press.
		Input.SetMouse(false, Vector3.zero);
		return spawn;
	}

	// One frame of SpawnTest with button 0 held or not at (x, y); returns the newest root object.
	static GameObject Frame(SpawnTest spawn, bool held, float x, float y)
	{
		Input.SetMouse(held, new Vector3(x, y, 0));
		spawn.Update();
		return GameObject.roots.Last();
	}

	static (Vector3, Vector3) Pose(SpawnTest spawn) => (spawn.transform.position, spawn.transform.forward);

	[Fact]
	public void SpriteSheet_writes_own_material_in_play_mode_and_shared_one_in_edit_mode()
	{
		foreach (bool playing in new[] { true, false })
		{
			Application.isPlaying = playing;
			GameObject go = new GameObject("Sheet");
			Renderer renderer = go.AddComponent<Renderer>();
			// A non-zero shared offset lets the test tell which material was written.
			renderer.sharedMaterial.mainTextureOffset.x = 0.5f;
			Effect_SpriteSheet sheet = go.AddComponent<Effect_SpriteSheet>();
			sheet.Start();
			// In play mode, reading material creates the own copy, which starts from the shared
			// 0.5.
			Material written = playing ? renderer.material : renderer.sharedMaterial;
			sheet.LateUpdate();
			Assert.Equal(0, written.mainTextureOffset.x);
			sheet.target_index = 5;
			sheet.LateUpdate();
			// Index 5 moves the offset to these values, with a negative y.
			Assert.Equal((2f / 3, -1f / 3), (written.mainTextureOffset.x, written.mainTextureOffset.y));
			// Play mode leaves the shared material at 0.5, while edit mode writes it.
			Assert.Equal(playing ? 0.5f : 2f / 3, renderer.sharedMaterial.mainTextureOffset.x);
			// With target_index unchanged, LateUpdate leaves a hand-set offset alone.
			written.mainTextureOffset.x = 9;
			sheet.LateUpdate();
			Assert.Equal(9, written.mainTextureOffset.x);
		}
	}

	[Fact]
	public void Looping_steps_after_delay_each_interval_up_to_loop_limit()
	{
		// Each case pairs a loop_limit with the expected x offsets at times 2.9, 3, 4.5, 5 and
		// 5.5. With two columns the offsets are 0 or 0.5, and -1 never steps.
		foreach ((int limit, float[] offsets) in new[] { (0, new[] { 0, 0.5f, 0, 0, 0.5f }), (1, new[] { 0, 0.5f, 0.5f, 0.5f, 0.5f }), (-1, new float[5]) })
		{
			GameObject go = new GameObject("Effect");
			go.AddComponent<Renderer>();
			go.AddComponent<DelayStart>().delay_time = 2;
			Effect_SpriteSheetLooping looping = go.AddComponent<Effect_SpriteSheetLooping>();
			looping.divx = 2;
			looping.divy = 1;
			looping.interval_time = 1;
			looping.loop_limit = limit;
			// Time is a shared static, so it is reset before Start.
			Time.time = 0;
			looping.Start();
			// Assert.Equal enumerates the lazy Select in order, so Update sees rising times.
			Assert.Equal(offsets, new[] { 2.9f, 3, 4.5f, 5, 5.5f }.Select(t => { Time.time = t; looping.Update(); return looping.renderer.material.mainTextureOffset.x; }));
		}
	}

	[Fact]
	public void Spawn_hides_target_drags_clone_and_deletes_it_on_release_when_asked()
	{
		// Start must cope with a SpawnTest whose spawn_target is unset.
		new GameObject("Main Camera").AddComponent<SpawnTest>().Start();
		foreach (bool delete_at_up in new[] { true, false })
		{
			SpawnTest spawn = Scene();
			spawn.delete_at_up = delete_at_up;
			Assert.False(spawn.spawn_target.activeSelf);
			GameObject clone = Frame(spawn, true, 1, 1);
			// The clone copies the hidden target's inactive state, so SpawnTest must activate it.
			Assert.True(clone.activeSelf);
			Frame(spawn, true, 2, 3);
			Frame(spawn, true, 4, 5);
			// The clone moves by the mouse's travel since the press: (4, 5) − (1, 1) = (3, 4).
			Assert.Equal(new Vector3(3, 4, 0), clone.transform.position);
			Frame(spawn, false, 4, 5);
			Assert.Equal(!delete_at_up, GameObject.roots.Contains(clone));
		}
	}

	[Fact]
	public void Shake_adds_up_flips_and_decays_along_camera_axes_then_stops()
	{
		SpawnTest spawn = Scene();
		// Looking along +x, the camera's right is (0, 0, -1) and its up is (0, 1, 0).
		spawn.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
		spawn.Shake(new Vector3(1, 0.5f, 0));
		spawn.Shake(new Vector3(1, 0.5f, 0));
		Time.deltaTime = 0.05f;
		spawn.Update();
		// The two shakes add up to (2, 1) in camera axes. This step gives the flipped half (-1,
		// -0.5) from rest, (0, -0.5, -9); the next gives (0.5, 0.25).
		Assert.Equal(new Vector3(0, -0.5f, -9), spawn.transform.position);
		spawn.Update();
		Assert.Equal(new Vector3(0, 0.25f, -10.5f), spawn.transform.position);
		Time.deltaTime = 0.2f;
		spawn.Update();
		Assert.Equal(rest, spawn.transform.position);
		// Vector3 == tolerates only 1e-5, so this tiny shake must leave no offset at all.
		spawn.Shake(new Vector3(0.0015f, 0, 0));
		Time.deltaTime = 0.05f;
		spawn.Update();
		Assert.Equal(rest, spawn.transform.position);
	}

	[Fact]
	public void ActionCamera_follows_named_nodes_else_Camera01_and_End_restores_pose()
	{
		SpawnTest spawn = Scene("Camera01", "Camera01.Target", "Camera02", "Camera02.Target");
		GameObject clone = Frame(spawn, true, 0, 0);
		spawn.FindChild(clone.transform, "Camera01").localPosition = new Vector3(3, 0, 0);
		spawn.FindChild(clone.transform, "Camera02").localPosition = new Vector3(0, 2, -2);
		ActionCameraParam named = new ActionCameraParam { camera_pos = "Camera02", camera_target = "Camera02.Target" };
		// With action_camera_test false, Start_ActionCamera leaves the camera where it is.
		spawn.action_camera_test = false;
		spawn.Start_ActionCamera(named);
		Frame(spawn, true, 0, 0);
		Assert.Equal(rest, spawn.transform.position);

		spawn.action_camera_test = true;
		spawn.Start_ActionCamera(named);
		Frame(spawn, true, 0, 0);
		// From Camera02 at (0, 2, -2) toward its target at the clone's origin, the direction (0,
		// -2, 2) normalises to this forward.
		Assert.Equal((new Vector3(0, 2, -2), new Vector3(0, -0.70710677f, 0.70710677f)), Pose(spawn));
		spawn.End_ActionCamera(null);
		Frame(spawn, true, 0, 0);
		Assert.Equal((rest, new Vector3(0, 0, 1)), Pose(spawn));

		spawn.Start_ActionCamera(new ActionCameraParam());
		Frame(spawn, true, 1, 0);
		// Empty names fall back to Camera01. The clone, dragged to (1, 0, 0), puts Camera01 at (4,
		// 0, 0), looking toward the target at (1, 0, 0).
		Assert.Equal((new Vector3(4, 0, 0), new Vector3(-1, 0, 0)), Pose(spawn));
		// Release deletes the clone and ends the action camera, which puts back the pose.
		Frame(spawn, false, 1, 0);
		Assert.Equal((rest, new Vector3(0, 0, 1)), Pose(spawn));

		// A fresh target without camera nodes; naming missing nodes leaves the camera at rest.
		spawn = Scene();
		Frame(spawn, true, 0, 0);
		spawn.Start_ActionCamera(named);
		Frame(spawn, true, 0, 0);
		Assert.Equal(rest, spawn.transform.position);
	}

	[Fact]
	public void BgBlackOut_halves_background_and_End_restores_it()
	{
		SpawnTest spawn = Scene();
		Camera.main.backgroundColor = new Color(0.8f, 0.6f, 0.4f, 1);
		spawn.Start_BgBlackOut();
		// Halving is exact in binary floats, so the exact field-wise struct equality holds, alpha
		// included.
		Assert.Equal(new Color(0.4f, 0.3f, 0.2f, 0.5f), Camera.main.backgroundColor);
		spawn.End_BgBlackOut();
		Assert.Equal(new Color(0.8f, 0.6f, 0.4f, 1), Camera.main.backgroundColor);
	}
}
