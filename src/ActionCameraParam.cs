/*
 * Names the effect nodes the action camera sits at and looks toward.
 */
using System;

namespace DSModule.Scene
{
	[Serializable]
	public class ActionCameraParam
	{
		public string camera_pos;
		public string camera_target;
	}
}
