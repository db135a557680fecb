// Does Unity's part: builds the scene in code, runs the frames and sends the effect's events.
using UnityEngine;
using DSModule.Scene;
using System;
using System.Collections.Generic;
using System.Linq;

// Stands in for Unity's player loop. It builds a camera carrying SpawnTest, an effect prefab with
// looping sprite-sheet, delay and Camera01 nodes, and a separate sprite sheet. It then steps fixed
// 0.05 s frames along a mouse path taken from args or a default. Each behaviour gets Awake and
// Start once, then Update, the effect's timed events, then LateUpdate. Each frame prints the
// clone, the offsets, the camera pose and the background.
GameObject camera = new GameObject("Main Camera");
camera.transform.position = new Vector3(0, 0, -10);
Camera.main = camera.AddComponent<Camera>();
Camera.main.backgroundColor = new Color(0.2f, 0.4f, 0.8f, 1);
SpawnTest spawn = camera.AddComponent<SpawnTest>();
// Kept false so the clone stays in the scene after release; the spawn test shows true removes it.
spawn.delete_at_up = false;

GameObject effect = new GameObject("Effect");
effect.AddComponent<Renderer>();
effect.AddComponent<Effect_SpriteSheetLooping>().loop_limit = 1;
// 0.2 s is four frames at the fixed 0.05 s step.
effect.AddComponent<DelayStart>().delay_time = 0.2f;
GameObject anchor = new GameObject("Camera01");
anchor.transform.parent = effect.transform;
// With an empty ActionCameraParam the tests show SpawnTest falls back to the Camera01 node.
anchor.transform.localPosition = new Vector3(4, 3, -6);
new GameObject("Camera01.Target").transform.parent = effect.transform;
// Set after the children are attached, since each clone copies the target's children as they are
// at spawn time.
spawn.spawn_target = effect;

GameObject sheet_object = new GameObject("Sheet");
sheet_object.AddComponent<Renderer>();
Effect_SpriteSheet sheet = sheet_object.AddComponent<Effect_SpriteSheet>();
// The tests show Effect_SpriteSheet writes its own material in play mode, so this must be set
// before its Start is sent.
Application.isPlaying = true;

// Each argument must be an "x,y" pair and z is always 0.
Vector3[] path = (args.Length > 0 ? args : new[] { "0,0", "4,2", "8,4", "12,6" })
	.Select(p => p.Split(',').Select(float.Parse).ToArray()).Select(p => new Vector3(p[0], p[1], 0)).ToArray();
// Behaviours already sent Awake and Start; objects that appear or become active later still get
// them once.
HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
void Send(MonoBehaviour b, string message)
{
	// Only public methods are found, and a behaviour without the named method is skipped silently.
	if (b.gameObject.activeSelf)
		b.GetType().GetMethod(message)?.Invoke(b, null);
}

// At least one frame past the path, so the button is always released after the last point.
for (int frame = 0; frame < Math.Max(40, path.Length + 1); ++frame)
{
	Time.deltaTime = 0.05f;
	Time.time = frame * Time.deltaTime;
	// The button is held while frame < path.Length and the position clamps to the last point. With
	// the default four points, frames 0 to 3 are held (frame 0 a press) and frame 4 releases at
	// (12, 6).
	Input.SetMouse(frame < path.Length, path[Math.Min(frame, path.Length - 1)]);
	// Cycles through every cell of the sheet.
	sheet.target_index = frame % (sheet.divx * sheet.divy);

	// Collected before any Update, so an object spawned this frame gets no messages until the next
	// one.
	List<MonoBehaviour> behaviours = GameObject.roots.Where(g => g.activeSelf).SelectMany(g => g.transform.GetComponentsInChildren<MonoBehaviour>()).ToList();
	// Because && short-circuits, an inactive behaviour is not marked started and gets Awake and
	// Start once it is active.
	foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.activeSelf && started.Add(b)))
	{
		Send(b, "Awake");
		Send(b, "Start");
	}
	// The events fire between Update and LateUpdate, as animation events do in Unity's frame.
	behaviours.ForEach(b => Send(b, "Update"));
	// The effect's animation events, as its clip would send them.
	if (frame == 6) spawn.Shake(new Vector3(1, 1, 0));
	// Frame numbers times 0.05 give the event times, for example frame 14 is 0.7 s.
	if (frame == 10) spawn.Start_BgBlackOut();
	if (frame == 14) spawn.Start_ActionCamera(new ActionCameraParam { camera_pos = "Camera01", camera_target = "Camera01.Target" });
	if (frame == 26) spawn.End_ActionCamera(null);
	if (frame == 30) spawn.End_BgBlackOut();
	behaviours.ForEach(b => Send(b, "LateUpdate"));

	// Instantiate names the copy "Effect(Clone)", and only root objects are searched.
	GameObject clone = GameObject.roots.Find(g => g.name == "Effect(Clone)");
	Console.WriteLine($"frame {frame,2} mouse {Input.mousePosition} clone "
		+ (clone == null ? "none" : $"{clone.transform.position} offset {clone.GetComponent<Renderer>().material.mainTextureOffset}")
		+ $" sheet {sheet.renderer.material.mainTextureOffset} camera {Camera.main.transform.position}"
		+ $" forward {Camera.main.transform.forward} bg {Camera.main.backgroundColor}");
}
