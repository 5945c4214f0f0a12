/*
 * Constructing a Scene first calls Engine.Clear, so it replaces the previous world, its pending
 * invokes and its stored preferences. It then wires each script to the objects it reads. Node and
 * Make create and parent objects, and Blank and Water give renderers fresh materials. Awake and
 * Start run on none of these behaviours until the first Engine.Frame finds them in Engine.Objects.
 * Instantiate makes clones at the root with the source's own activeSelf, so a clone of a prefab
 * does run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds, in an empty world, every object of the scene that the game's scripts expect and fills
/// every field they read, with blank placeholder art. Prefabs wait under an inactive holder, as
/// assets that do not run.
/// </summary>
public class Scene {
	public GameManager Game;
	public SoundManager Sound;

	public Scene() {
		Engine.Clear();
		Transform prefabs = Node("Prefabs", null);
		// Frames call behaviours only on objects that are active in the hierarchy, so the prefab
		// scripts under this node never run themselves.
		prefabs.gameObject.SetActive(false);

		Transform rig = Node("StaticObjects", null);
		// Building the Camera makes it Camera.main. The tests expect the water parts to be scaled
		// by this aspect divided by 0.625, that is 0.9.
		Make<Camera>("Main Camera", rig).aspect = 0.5625f;

		PlaneScript plane = Make<PlaneScript>("Plane", null);
		plane.transform.position = new Vector3(0, 5, -20);
		// plane.audio finds this AudioSource, and the tests check its pitch and that it plays
		// during flight.
		plane.gameObject.AddComponent<AudioSource>();
		Make<Propeller>("Propeller", plane.transform);
		plane.StaticObjects = rig;
		plane.ParticleHitPylon = Node("ParticleHitPylon", prefabs);
		plane.Camouflages = new GameObject[4];
		for(int i = 0; i < 4; i++) {
			plane.Camouflages[i] = Node("Camouflage" + i, plane.transform).gameObject;
		}

		LevelGenerator level = Make<LevelGenerator>("Level", null);
		level.Airplane = plane.transform;
		// The tests expect pylon centres to stay between -11.9 and 11.9 with the borders at -14
		// and 14.
		level.LeftBorder = Make<Collider>("LeftBorder", rig).transform;
		level.LeftBorder.position = new Vector3(-14, 0, 0);
		level.RightBorder = Make<Collider>("RightBorder", rig).transform;
		level.RightBorder.position = new Vector3(14, 0, 0);
		level.WaterParent = Node("Water", null);
		level.WaterParts = new[] { Water("WaterPart1", prefabs), Water("WaterPart2", prefabs) };
		level.WaterTop = Water("WaterTop", prefabs);
		level.WaterFish = Node("Fish", prefabs);
		level.Cloud = Node("Cloud", prefabs);
		level.Seamark = Make<Seamark>("Seamark", prefabs).transform;
		// The tests expect the Animation of every active seamark to be playing within two seconds,
		// so the prefab carries one for each clone to copy.
		level.Seamark.gameObject.AddComponent<Animation>();

		Pylon pylon = Make<Pylon>("Pylon", prefabs);
		pylon.gameObject.AddComponent<AudioSource>();
		// Each of the three lights gets two blank materials. Renderer copies them on its first
		// read of materials, so lights on different clones never share a Material.
		pylon.Lights = new Renderer[3];
		for(int i = 0; i < 3; i++) {
			pylon.Lights[i] = Make<Renderer>("Light" + i, pylon.transform);
			pylon.Lights[i].materials = new[] { Blank(), Blank() };
		}
		// Program and the tests find the AddPoint, FlyBySound and Posts children by name through
		// Find, so these names must stay as they are.
		Make<Collider>("AddPoint", pylon.transform);
		Make<Collider>("FlyBySound", pylon.transform).gameObject.AddComponent<AudioSource>();
		Transform posts = Make<Animation>("Posts", pylon.transform).transform;
		Make<Collider>("post_lavy", posts).transform.localPosition = new Vector3(-3, 0, 0);
		Make<Collider>("post_pravy", posts).transform.localPosition = new Vector3(3, 0, 0);
		level.Pylon = pylon.transform;

		Game = Make<GameManager>("GameManager", null);
		Game.Plane = plane;
		plane.Game = Game;
		Game.LevelGen = level;
		Game.CanvasMenu = Node("CanvasMenu", null).gameObject;
		Game.CanvasInGame = Node("CanvasInGame", null).gameObject;
		Game.CanvasReady = Node("CanvasReady", null).gameObject;
		Game.CanvasEndGame = Node("CanvasEndGame", null).gameObject;
		Transform end = Game.CanvasEndGame.transform;
		Game.TextPoints = Make<Text>("TextPoints", Game.CanvasInGame.transform);
		Game.TextScoreFinal = Make<Text>("TextScoreFinal", end);
		Game.TextScoreBestFinal = Make<Text>("TextScoreBestFinal", end);
		Game.TextCamouflageNotUnlocked = Make<Text>("TextCamouflageNotUnlocked", end);
		Game.TextCamouflageUnlocked = Make<Text>("TextCamouflageUnlocked", end);
		Game.CamouflageIcon = Make<Image>("CamouflageIcon", end);
		Game.CamouflageIcons = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		Game.ImageThumbnail = Make<RawImage>("ImageThumbnail", end);
		Game.PanelShareReplay = Node("PanelShareReplay", end).gameObject;
		Game.AudioCrash = Make<AudioSource>("AudioCrash", null);
		Game.AudioCoin = Make<AudioSource>("AudioCoin", null);
		Game.Tutorial = Node("Tutorial", Game.CanvasReady.transform).gameObject;
		Game.PanelInfo = Make<ToggleActive>("PanelInfo", Game.CanvasMenu.transform).gameObject;
		Game.PanelSettings = Make<ToggleActive>("PanelSettings", Game.CanvasMenu.transform).gameObject;
		Game.AdManager = Make<Ads>("Ads", null);

		Game.Score = Make<ScoreManager>("ScoreManager", null);
		Game.Score.leaderboard = Make<Leaderboard>("Leaderboard", null);
		Game.Score.leaderboard.TextRank = Make<Text>("TextRank", Game.CanvasMenu.transform);
		Game.Score.leaderboard.PanelRank = Node("PanelRank", Game.CanvasMenu.transform).gameObject;

		Sound = Make<SoundManager>("SoundManager", null);
		Sound.gameObject.AddComponent<AudioSource>();
		Sound.SoundButton = Make<Button>("ButtonSound", Game.CanvasMenu.transform);
		Sound.SoundButton.image = Sound.SoundButton.gameObject.AddComponent<Image>();
		Sound.SoundOn = new Sprite();
		Sound.SoundOff = new Sprite();
	}

	/// <summary>
	/// The GameObject constructor already adds the object to Engine.Objects. A null parent leaves
	/// the node at the root.
	/// </summary>
	static Transform Node(string name, Transform parent) {
		Transform node = new GameObject(name).transform;
		node.SetParent(parent);
		return node;
	}

	static T Make<T>(string name, Transform parent) where T : Component, new() {
		return Node(name, parent).gameObject.AddComponent<T>();
	}

	static Material Blank() {
		return new Material(Shader.Find("Standard"));
	}

	/// <summary>
	/// Builds one water prefab: a renderer with a single blank material plus a WaterOffset. It
	/// returns the Transform because the level generator's water fields hold Transforms.
	/// </summary>
	static Transform Water(string name, Transform prefabs) {
		Renderer water = Make<Renderer>(name, prefabs);
		water.materials = new[] { Blank() };
		water.gameObject.AddComponent<WaterOffset>();
		return water.transform;
	}
}
