// Helpers the scene builders use to make objects as Unity's scene files would hold them, with blank art.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Build
{
	public const int LayerGUI = 8, LayerPickups = 13, LayerTowers = 14, LayerLoading = 31;
	private static Mesh s_QuadXY, s_QuadXZ;

	public static GameObject Go(string name, GameObject parent = null, Vector3 localPos = default, int layer = -1, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = localPos;
		// An explicit layer wins; the default -1 takes the parent's layer, so children of a GUI
		// object stay on the GUI layer and its camera. With no parent the layer is 0.
		go.layer = layer >= 0 ? layer : parent != null ? parent.layer : 0;
		if (tag != null) go.tag = tag;
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> init = null) where T : Component
	{
		T c = go.AddComponent<T>();
		init?.Invoke(c);
		return c;
	}

	// A blank textured quad (facing the camera: in the XY plane for GUI cameras, XZ for the top-down stage camera).
	public static GameObject Quad(string name, GameObject parent, Vector3 localPos, Vector2 size, bool flat = false, bool collider = false)
	{
		GameObject go = Go(name, parent, localPos);
		// The meshes are one unit wide, so the scale is the size: a flat quad of size (0.2, 0.3)
		// is scaled (0.2, 1, 0.3).
		go.transform.localScale = flat ? new Vector3(size.x, 1, size.y) : new Vector3(size.x, size.y, 1);
		go.AddComponent<MeshFilter>().mesh = flat ? QuadXZ() : QuadXY();
		// Each quad gets its own material, so tinting one never tints another.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = name, mainTexture = Tex(name) };
		// The box is unit-sized and takes the quad's size from the scale, 0.1 deep across the
		// face.
		if (collider) go.AddComponent<BoxCollider>().size = flat ? new Vector3(1, 0.1f, 1) : new Vector3(1, 1, 0.1f);
		return go;
	}

	public static TextMesh Text(string name, GameObject parent, Vector3 localPos, string text = "")
	{
		GameObject go = Go(name, parent, localPos);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = name };
		TextMesh t = go.AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	// A text placed in pixels on a quad scaled to its size: its position and scale undo the quad's.
	public static TextMesh TextOn(string name, GameObject quad, Vector3 pixelPos, string text = "")
	{
		// The quad's x and y scale must not be zero. With scale (200, 100, 1), pixel (50, 20)
		// becomes local (0.25, 0.2), and the text is scaled (0.005, 0.01), back to one unit a
		// pixel.
		Vector3 s = quad.transform.localScale;
		TextMesh t = Text(name, quad, new Vector3(pixelPos.x / s.x, pixelPos.y / s.y, pixelPos.z), text);
		t.transform.localScale = new Vector3(1 / s.x, 1 / s.y, 1);
		return t;
	}

	public static Camera Camera(string name, GameObject parent, Vector3 pos, float orthoSize, float depth, int cullingMask, string tag = null)
	{
		GameObject go = Go(name, parent, pos, -1, tag);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = orthoSize;
		cam.depth = depth;
		cam.cullingMask = cullingMask;
		cam.nearClipPlane = 0.1f;
		cam.farClipPlane = 2000;
		return cam;
	}

	// Presets for the aspects (height/width, the screens they stand for) that CamAspectTransform knows: a camera's ortho
	// size, an object's place.
	public static void AspectCamera(Camera cam, Func<float, float> size)
	{
		// One entry per aspect, with size called once for each.
		CamAspectTransform.Data D(float aspect) { return new CamAspectTransform.Data { changeOrtoSize = true, ortoSize = size(aspect) }; }
		Add<CamAspectTransform>(cam.gameObject, a =>
		{
			a._Camera = cam;
			a.Aspect_0_56 = D(9 / 16f); a.Aspect_0_62 = D(10 / 16f); a.Aspect_0_67 = D(2 / 3f); a.Aspect_0_75 = D(3 / 4f); a.Aspect_1_33 = D(4 / 3f);
			a.Aspect_1_50 = D(3 / 2f); a.Aspect_1_60 = D(16 / 10f); a.Aspect_1_67 = D(5 / 3f); a.Aspect_1_71 = D(1024 / 600f); a.Aspect_1_78 = D(16 / 9f);
		});
	}
	public static void AspectPlace(GameObject go, Func<float, Vector3> pos)
	{
		AspectTransform.Data D(float aspect) { return new AspectTransform.Data { changePosition = true, origPosition = pos(aspect) }; }
		Add<AspectTransform>(go, a =>
		{
			a.Aspect_0_56 = D(9 / 16f); a.Aspect_0_62 = D(10 / 16f); a.Aspect_0_67 = D(2 / 3f); a.Aspect_0_75 = D(3 / 4f); a.Aspect_1_33 = D(4 / 3f);
			a.Aspect_1_50 = D(3 / 2f); a.Aspect_1_60 = D(16 / 10f); a.Aspect_1_67 = D(5 / 3f); a.Aspect_1_71 = D(1024 / 600f); a.Aspect_1_78 = D(16 / 9f);
		});
	}

	public static Texture Tex(string name) { return new Texture2D(4, 4) { name = name }; }
	public static AudioClip Sound(string name, float length = 0.5f) { return AudioClip.Create(name, length); }
	public static AudioSource Audio(GameObject go, string clip, float length = 0.5f)
	{
		AudioSource a = go.AddComponent<AudioSource>();
		// The sound plays only when the code asks for it.
		a.playOnAwake = false;
		a.clip = Sound(clip, length);
		return a;
	}

	// A blank animation clip with the length and the events the code waits for.
	public static AnimationClip Clip(string name, float length, params (float time, string function)[] events)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length, wrapMode = WrapMode.Once };
		foreach ((float time, string function) in events) clip.AddEvent(new AnimationEvent { time = time, functionName = function });
		return clip;
	}
	// A clip's curve for the scale of the object at PATH ("" = the animated one), the same on each axis.
	public static void Scale(AnimationClip clip, string path, AnimationCurve curve)
	{
		// One curve on all three axes keeps the scale uniform.
		foreach (string axis in new[] { "x", "y", "z" }) clip.SetCurve(path, typeof(Transform), "localScale." + axis, curve);
	}
	public static Animation Anim(GameObject go, bool playAutomatically, params AnimationClip[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		anim.playAutomatically = playAutomatically;
		foreach (AnimationClip c in clips) anim.AddClip(c, c.name);
		// The first clip is the default one, the clip played on start when playAutomatically is
		// set.
		if (clips.Length > 0) anim.clip = clips[0];
		return anim;
	}

	// A spline path (RNS) through the given points.
	public static RNS Path(string name, GameObject parent, params Vector3[] points)
	{
		GameObject go = Go(name, parent, Vector3.zero);
		// The nodes are children named node0, node1, ... in the order given. They are made before
		// RNS is added, so they exist when its Awake runs.
		for (int i = 0; i < points.Length; i++) Go("node" + i, go, points[i]);
		return go.AddComponent<RNS>();
	}

	// A prefab: a template outside the scene, for Instantiate.
	public static GameObject Prefab(string name, Action<GameObject> fill)
	{
		using (StandInDriver.Prefabs())
		{
			// Everything fill makes is made inside the scope, which ends when the method returns
			// or when fill throws.
			GameObject go = new GameObject(name);
			fill(go);
			return go;
		}
	}

	private static Mesh QuadXY()
	{
		// Built once and shared by every quad; a destroyed mesh tests false and is rebuilt.
		if (s_QuadXY) return s_QuadXY;
		s_QuadXY = new Mesh { name = "QuadXY" };
		s_QuadXY.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0) };
		s_QuadXY.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		// Wound clockwise as seen from -Z, so the face shows to a camera looking along +Z.
		s_QuadXY.triangles = new[] { 0, 2, 1, 0, 3, 2 };
		s_QuadXY.RecalculateBounds();
		return s_QuadXY;
	}
	private static Mesh QuadXZ()
	{
		if (s_QuadXZ) return s_QuadXZ;
		s_QuadXZ = new Mesh { name = "QuadXZ" };
		s_QuadXZ.vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) };
		s_QuadXZ.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		// Wound clockwise as seen from above, so the face shows to a camera looking down.
		s_QuadXZ.triangles = new[] { 0, 2, 1, 0, 3, 2 };
		s_QuadXZ.RecalculateBounds();
		return s_QuadXZ;
	}
}
