/*
 * Runs an endless track game in Unity. It pools road pieces and trails, chains pieces end to end
 * from the free pool onto the active track, and moves to the next level as the car completes
 * pieces. Start fills the pools and calls PrepareGame, then builds a scripted menu track.
 * StartGame clears that track and starts SpawnRoadsRoutine, which draws random pieces through
 * GetNextRoadIndex and inserts a straight run with a level-end section once enough pieces are
 * placed. It waits through SpawnWait so the track never runs too far ahead of the car.
 * RoadComplete updates progress, height layers and tickets for each finished piece, Update handles
 * pausing, arrow glow and latching, and GameOver, RestartGame and QuitGame rely on CleanUp to stop
 * every coroutine and reset the roads, car, camera and perfect counter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using TALNETRO;

/// <summary>
/// Scene-wide singleton; this class itself reaches its instance through
/// Singleton&lt;SlingGameManager&gt;.Instance in Update and StartGame.
/// </summary>
public class SlingGameManager : Singleton<SlingGameManager>
{
   /// <summary>
   /// Used in three ways: the number of trails pooled in Start, the number of type 0 pieces pooled
   /// in Start, and the track length above which SpawnWait fades out and drops the oldest piece.
   /// </summary>
   private const int ACTIVE_ROADS = 20;
   /// <summary>
   /// The random-spawn loop in SpawnRoadsRoutine runs while spawns &lt;= 40, so each cycle places
   /// 41 random pieces before trying a straight run. GetNextRoadIndex also uses this value as the
   /// upper clamp for cooldowns.
   /// </summary>
   private const int BOOST_INTERVAL = 40;
   /// <summary>
   /// SpawnRoadsRoutine bounds its level-length estimate with these: min(level + 30, 500) before
   /// dividing into blocks.
   /// </summary>
   private const int ROAD_START_AMOUNT = 30;
   private const int ROAD_INCREMENT = 1;
   private const int MAX_ROADS = 500;

   /// <summary>
   /// The car's MaxSpeed is CAR_SPEED_START + level * CAR_SPEED_INCREMENT, set in PrepareGame and
   /// after each level. Level 1 gives 8.5025 and level 200 gives 9.0.
   /// </summary>
   public const float CAR_SPEED_START = 8.5f;
   /// <summary>
   /// SpawnWait also uses this value as the largest number of counted pieces allowed ahead of the
   /// completed ones before spawning holds.
   /// </summary>
   public const int CAR_MAX_SPEED = 12;
   public const float CAR_SPEED_INCREMENT = 0.0025f;

   public GameStates GameState;
   [SerializeField] private List<GameObject> cubes;
   [SerializeField] private Car car;
   [SerializeField] private List<GameObject> prefabRoads;
   [SerializeField] private GameObject prefabTrail;
   [SerializeField] private Transform rootRoads;
   [SerializeField] private Transform rootFreeRoads;
   [SerializeField] private Transform rootTrails;
   [SerializeField] private GameCamera gameCamera;
   [SerializeField] private Camera uiCamera;
   [SerializeField] private List<GameObject> characterModels;
   [SerializeField] private Material materialFade;
   [SerializeField] private Material materialOpaque;
   [SerializeField] private Material materialGlow;
   [SerializeField] private GameObject progressUI;
   [SerializeField] private Image circleLeft;
   [SerializeField] private Image circleRight;
   [SerializeField] private Image progressBar;
   [SerializeField] private TextMeshProUGUI circleLeftText;
   [SerializeField] private TextMeshProUGUI circleRightText;
   [SerializeField] private Perfect perfect;

   /// <summary>
   /// The level and the run's ticket total are written as strings into these wrappers and read back
   /// through GetDecryptedInt and GetDecryptedFloat, so every change in this class writes a new
   /// string.
   /// </summary>
   public EncryptedGameVariable CurrentLevel = new EncryptedGameVariable(ENCRYPTTYPE.INT);
   public EncryptedGameVariable CurrentTickets = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);

   public float PercentComplete
   {
      get
      {
         return percentComplete;
      }

      set
      {
         // The stored value always takes the new number, but the bar only moves forward or resets.
         // With the fill at 0.5, setting 0.4 leaves the bar at 0.5, while setting 0 (as
         // PrepareGame and the level loop do) empties it.
         percentComplete = value;
         if (percentComplete <= 0f || (percentComplete > progressBar.fillAmount))
            progressBar.fillAmount = percentComplete;
      }
   }

   public int CurrentCharacterIndex
   {
      get
      {
         return currentCharacterIndex;
      }

      set
      {
         // Hides every character model, shows the chosen one, refreshes the car's colours and
         // caches that model's Animation for PlayAnimation. An index outside characterModels
         // throws after all models have already been hidden.
         currentCharacterIndex = value;
         foreach (GameObject model in characterModels)
         {
            model.SetActive(false);
         }
         characterModels[currentCharacterIndex].SetActive(true);
         car.SetColors();
         characterAnimation = characterModels[currentCharacterIndex].GetComponent<Animation>();
      }
   }

   public Car Car
   {
      get
      {
         return car;
      }
   }

   public bool Paused
   {
      get
      {
         return paused;
      }
      set
      {
         paused = value;
      }
   }

   public Material MaterialFade
   {
      get
      {
         return materialFade;
      }
   }

   public Material MaterialOpaque
   {
      get
      {
         return materialOpaque;
      }
   }

   public Material MaterialGlow
   {
      get
      {
         return materialGlow;
      }
   }

   public Transform RootFreeRoads
   {
      get
      {
         return rootFreeRoads;
      }
   }

   public int RoadsComplete
   {
      get
      {
         return roadsComplete;
      }
   }

   public GameCamera GameCamera
   {
      get
      {
         return gameCamera;
      }
   }

   public Perfect Perfect
   {
      get
      {
         return perfect;
      }
   }

   public List<Road> Roads
   {
      get
      {
         return roads;
      }
   }

   /// <summary>
   /// Per-level palettes indexed by ColorIndex. colors1's length sets the cycle, so colors3 needs
   /// at least as many entries for SetColors to index it.
   /// </summary>
   public Color[] colors1;
   public Color[] colors2;
   public Color[] colors3;
   public Color[] primaryColors;
   public Color[] secondaryColors;
   public int ColorIndex = 0;
   public int CurrentTutorialStep;

   /// <summary>
   /// Used here for saving, reading TutorialComplete and reporting game over.
   /// </summary>
   public TALNETRO.MiniGame.GameManager GameManager;

   /// <summary>
   /// GetPole reads only the first entry, so the order of Poles decides which pole the car can
   /// latch to. FreeRoads is the pool that every spawn draws from and removes from.
   /// </summary>
   public List<Pole> Poles = new List<Pole>();
   public List<Trail> freeTrails = new List<Trail>();
   public List<Road> FreeRoads = new List<Road>();

   public AnimationCurve Curve1;
   public AnimationCurve Curve2;

   /// <summary>
   /// Height is the layer the car is on and is moved by RoadComplete. SpawnHeight is the layer
   /// given to newly spawned pieces and is moved by SpawnNextRoad.
   /// </summary>
   public int Height = 0;
   public int SpawnHeight = 0;

   /// <summary>
   /// Written into CurrentLevel when the L key is pressed in Update.
   /// </summary>
   public int Lvl;

   /// <summary>
   /// Active track in spawn order: index 0 is the oldest piece, and Last() is the piece that new
   /// pieces attach to.
   /// </summary>
   private List<Road> roads;
   private int roadsComplete;
   private bool paused;
   private float percentComplete;
   private int currentCharacterIndex;

   /// <summary>
   /// Cooldown map from a road type to the number of further GetNextRoadIndex calls that must skip
   /// that type.
   /// </summary>
   private Dictionary<int, int> doNotUseRoads;
   /// <summary>
   /// Pieces counted toward the current level. It is compared with roadsComplete for throttling and
   /// for the level end.
   /// </summary>
   private int totalRoadsThisLevel;
   /// <summary>
   /// Set after a random non-straight piece so that the next random pick is a straight.
   /// </summary>
   private bool forceStraight;

   /// <summary>
   /// Set to null when the menu coroutine finishes, so DespawnMenuRoads stops it only while it is
   /// still running.
   /// </summary>
   private Coroutine spawnMenuRoadRoutine;
   private Animation characterAnimation;

   private void Awake()
   {
      // The level defaults to 1 here. UpdateProgressBar indexes colors1 with level - 1, and C# %
      // keeps the sign, so level 0 would give index -1.
      CurrentLevel.EncryptedVariable = "1";
   }

   private void OnEnable()
   {
      // Re-enabling in the Prepare state rebuilds the menu track from scratch, stopping any
      // half-finished menu coroutine first.
      if (GameState == GameStates.Prepare)
      {
         DespawnMenuRoads();
         SpawnMenuRoads();
      }
   }

   private void Start()
   {
      // Spare pieces are created under rootFreeRoads while it is active, and it is hidden again at
      // the end. The pool holds 77 pieces: 20 of type 0, two each of 14 types, three of type 1,
      // four each of types 2 to 5, five of type 10, one each of 6, 7, 16 and 17, and one of type
      // 13. These counts cap how many pieces of each type can be out of the pool at once.
      rootFreeRoads.gameObject.SetActive(true);

      FreeRoads = new List<Road>();

      roads = new List<Road>();

      for (int i = 0; i < ACTIVE_ROADS; i++)
      {
         var trail = Instantiate(prefabTrail, rootTrails).GetComponent<Trail>();
         trail.Free();
      }

      Road road;
      for (int i = 0; i < ACTIVE_ROADS; i++)
      {
         road = Instantiate(prefabRoads[0], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);
      }

      for (int i = 0; i < 2; i++)
      {
         road = Instantiate(prefabRoads[8], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[9], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[11], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[12], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[14], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[15], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[18], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[19], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[20], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[21], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[22], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[23], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[24], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[25], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);
      }

      for (int i = 0; i < 3; i++)
      {
         road = Instantiate(prefabRoads[1], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);
      }

      for (int i = 0; i < 4; i++)
      {
         road = Instantiate(prefabRoads[2], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[3], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[4], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[5], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);
      }

      for (int i = 0; i < 5; i++)
      {
         road = Instantiate(prefabRoads[10], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);
      }

      for (int i = 0; i < 1; i++)
      {
         road = Instantiate(prefabRoads[6], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[7], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[16], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);

         road = Instantiate(prefabRoads[17], rootFreeRoads).GetComponent<Road>();
         FreeRoads.Add(road);
      }

      road = Instantiate(prefabRoads[13], rootFreeRoads).GetComponent<Road>();
      FreeRoads.Add(road);

      // Each arrow gets its own copy of materialGlow (4, 12 and 18 copies), so Update can give
      // every arrow its own phase. SetColors tints the copies and the shared original together.
      arrowMaterials1 = new List<Material>();
      arrowMaterials2 = new List<Material>();
      arrowMaterials3 = new List<Material>();
      for (int i = 0; i < 4; i++)
         arrowMaterials1.Add(new Material(materialGlow));
      for (int i = 0; i < 12; i++)
         arrowMaterials2.Add(new Material(materialGlow));
      for (int i = 0; i < 18; i++)
         arrowMaterials3.Add(new Material(materialGlow));

      rootFreeRoads.gameObject.SetActive(false);

      // PrepareGame runs before the menu track so that the state, counters and level colours are
      // set when the menu pieces spawn.
      PrepareGame();

      SpawnMenuRoads();
   }

   private void Update()
   {
      // Keyboard shortcuts. L stores Lvl as the level, saves through GameManager and recolours. S
      // calls StarPower on the car. X switches Time.timeScale between 1 and 0.05. C shows or hides
      // all cubes together, following the first cube's state.
      if (Input.GetKeyDown(KeyCode.L))
      {
         CurrentLevel.EncryptedVariable = Lvl.ToString();
         GameManager.SaveData();
         Singleton<SlingGameManager>.Instance.SetColors();
      }

      if (Input.GetKeyDown(KeyCode.S))
      {
         this.Car.StarPower(true);
      }

      if (Input.GetKeyDown(KeyCode.X))
      {
         if (Time.timeScale < 1f)
         {
            Time.timeScale = 1f;
         }
         else
         {
            Time.timeScale = 0.05f;
         }
      }

      if (Input.GetKeyDown(KeyCode.C))
      {
         if (cubes[0].activeSelf)
         {
            foreach (GameObject cube in cubes)
            {
               cube.SetActive(false);
            }
         }
         else
         {
            foreach (GameObject cube in cubes)
            {
               cube.SetActive(true);
            }
         }
      }

      // Pausing follows the mini game manager every frame. Losing priority or interaction pauses
      // and hides the progress UI, and regaining both reverses it. The Paused checks make each
      // switch happen once rather than every frame.
      if (!TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
      {
         if (!Paused)
         {
            Paused = true;
            progressUI.SetActive(false);
         }
      }
      else if (Paused)
      {
         Paused = false;
         progressUI.SetActive(true);
      }

      // While an override timer is positive it only counts down, and this loop leaves that arrow
      // set's glow untouched. At zero or below, the wave runs again.
      if (arrowOverride1 <= 0)
      {
         for (int i = 0; i < arrowMaterials1.Count; i++)
         {
            // Each arrow's phase is offset by its share of a full turn, so the brightness peak
            // travels along the set. With 4 arrows the offsets are π/2, π, 3π/2 and 2π, and
            // Time.time / 0.15 gives a period of about 0.94 s. The sine is mapped from -1..1 to
            // 0..1 for Curve1, and _Glow becomes 1 plus the curve's value.
            var ratio = (i + 1) / (float)(arrowMaterials1.Count) * (2 * Mathf.PI);
            var value = Mathf.Sin((Time.time / 0.15f) - ratio);
            arrowMaterials1[i].SetFloat("_Glow", 1f + Singleton<SlingGameManager>.Instance.Curve1.Evaluate((value + 1f) / 2f) * 1);
         }
      }
      else
      {
         arrowOverride1 -= Time.deltaTime;
      }

      if (arrowOverride2 <= 0)
      {
         for (int i = 0; i < arrowMaterials2.Count; i++)
         {
            var ratio = (i + 1) / (float)(arrowMaterials2.Count) * (2 * Mathf.PI);
            var value = Mathf.Sin((Time.time / 0.15f) - ratio);
            arrowMaterials2[i].SetFloat("_Glow", 1f + Singleton<SlingGameManager>.Instance.Curve1.Evaluate((value + 1f) / 2f) * 1);
         }
      }
      else
      {
         arrowOverride2 -= Time.deltaTime;
      }

      if (arrowOverride3 <= 0)
      {
         for (int i = 0; i < arrowMaterials3.Count; i++)
         {
            var ratio = (i + 1) / (float)(arrowMaterials3.Count) * (2 * Mathf.PI);
            var value = Mathf.Sin((Time.time / 0.15f) - ratio);
            arrowMaterials3[i].SetFloat("_Glow", 1f + Singleton<SlingGameManager>.Instance.Curve1.Evaluate((value + 1f) / 2f) * 1);
         }
      }
      else
      {
         arrowOverride3 -= Time.deltaTime;
      }

      if (GameState != GameStates.Playing)
         return;

      // Holding the button latches to GetPole's pole, unless the car is already latched or the
      // tutorial is blocking latches. Releasing the button unlatches only once the tutorial is
      // complete; during the tutorial, TutorialRoutine does the unlatching.
      if (Input.GetMouseButton(0))
      {
         if (!car.Latched && !TutorialIgnoreLatch)
         {
            Pole pole = GetPole();
            if (pole != null)
               car.Latch(pole);
         }
      }

      else if (car.Latched && GameManager.TutorialComplete)
      {
         car.Unlatch();
      }
   }

   private void SpawnMenuRoads()
   {
      spawnMenuRoadRoutine = StartCoroutine(SpawnMenuRoadsRoutine());
   }
   private IEnumerator SpawnMenuRoadsRoutine()
   {
      // Menu track: a type 9 first piece at a fixed spot facing -90° yaw, then a fixed chain of
      // types spawned 0.1 s apart. Partway through, the car is placed near the start and its menu
      // routine begins while the remaining pieces keep spawning.
      SpawnFirstRoad(new Vector3(-6, 5, 0), new Vector3(0, -90, 0), 9);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(10);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(4);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(5);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(4);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(10);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(10);

      yield return new WaitForSeconds(0.1f);

      car.gameObject.SetActive(true);
      car.transform.position = new Vector3(-8, 6, 0);
      car.transform.eulerAngles = new Vector3(0, -90, 0);
      car.StartMenuRoutine();

      SpawnNextRoad(10);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(4);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(5);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(4);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(10);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);

      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(8);

      spawnMenuRoadRoutine = null;
   }

   private void DespawnMenuRoads()
   {
      // The coroutine is stopped first. Otherwise it would keep attaching pieces after the list is
      // cleared, and SpawnNextRoad's roads.Last() throws on an empty list.
      if (spawnMenuRoadRoutine != null)
      {
         StopCoroutine(spawnMenuRoadRoutine);
         spawnMenuRoadRoutine = null;
      }

      foreach (Road road in roads)
      {
         road.Reset();
      }

      roads.Clear();

      car.Reset();
   }

   public void PlayAnimation(string n)
   {
      // Plays a clip on the Animation cached by the CurrentCharacterIndex setter;
      // characterAnimation is null until that setter has run.
      characterAnimation.Play(n);
   }

   public void PrepareGame()
   {
      // Resets per-run state without touching the track, car or camera. In this class it runs once
      // in Start and after CleanUp in RestartGame and QuitGame. updateTotal is zeroed here, and
      // SpawnRoadsRoutine sets it again at the start of each level.
      GameState = GameStates.Prepare;

      doNotUseRoads = new Dictionary<int, int>();
      roadsComplete = 0;
      PercentComplete = 0;
      Height = 0;
      SpawnHeight = 0;
      // Shows the stored level and its colours on the progress circles.
      UpdateProgressBar();
      totalRoadsThisLevel = 0;
      car.MaxSpeed = CAR_SPEED_START + CurrentLevel.GetDecryptedInt * CAR_SPEED_INCREMENT;
      forceStraight = false;
      arrowOverride1 = 0;
      arrowOverride2 = 0;
      arrowOverride3 = 0;
      CurrentTickets.EncryptedVariable = "0";
      updateTotal = 0;
   }

   public void StartGame()
   {
      DespawnMenuRoads();

      SetColors();

      GameState = GameStates.Playing;

      car.gameObject.SetActive(true);

      if (!Singleton<SlingGameManager>.Instance.GameManager.TutorialComplete)
      {
         // For the tutorial, the car moves to a fixed start and the camera shifts by the same
         // offset, which keeps the camera's framing of the car.
         Vector3 oldPos = car.transform.position;
         car.transform.position = new Vector3(0, 0.3f, 10f);
         var diff = car.transform.position - oldPos;
         gameCamera.transform.position += diff;
         StartTutorial();
      }

      StartCoroutine(SpawnRoadsRoutine());
   }

   public void GameOver()
   {
      // StopAllCoroutines halts the spawn loop, any SpawnWait in progress and the tutorial, so no
      // pieces are added after the game ends.
      GameState = GameStates.GameOver;

      StopAllCoroutines();

      GameManager.GameOver();
   }

   public void RestartGame()
   {
      // Order matters. PrepareGame puts the state back to Prepare before StartGame switches it to
      // Playing, and StartGame's DespawnMenuRoads then finds an empty list.
      CleanUp();

      PrepareGame();

      StartGame();
   }

   public void QuitGame()
   {
      // Returns to the menu: the same cleanup and reset, then the scripted menu track instead of a
      // run.
      CleanUp();

      PrepareGame();

      SpawnMenuRoads();
   }

   public void CleanUp()
   {
      // Roads are reset before the list is cleared. Poles is emptied so that GetPole cannot return
      // a pole from the old track.
      StopAllCoroutines();

      foreach (Road r in roads)
         r.Reset();

      perfect.Reset();
      car.Reset();
      gameCamera.Reset();

      roads.Clear();
      Poles.Clear();
   }

   public Pole GetPole()
   {
      // Only the first entry in Poles is considered. It is returned when it is within 5 units of
      // the car; otherwise the result is null, even if a later pole is closer. GetClosestPole
      // below sorts all poles by distance and applies the same 5-unit limit.
      var pole = Poles.FirstOrDefault();
      if (pole != null && Vector3.Distance(car.transform.position, pole.transform.position) < 5f)
         return pole;
      return null;
   }

   public Pole GetClosestPole()
   {
      var pole = Poles.OrderBy(p => Vector3.Distance(car.transform.position, p.transform.position)).FirstOrDefault();
      if (pole != null && Vector3.Distance(car.transform.position, pole.transform.position) < 5f)
         return pole;
      return null;
   }

   private IEnumerator SpawnRoadsRoutine()
   {
      bool complete = false;

      // Counting starts at 1 for the first piece. The four straights bring it to 5, or to 9 when
      // the tutorial adds four more.
      totalRoadsThisLevel = 1;
      SpawnFirstRoad(Vector3.zero, Vector3.zero, 9);

      for (int i = 0; i < 4; i++)
      {
         SpawnNextRoad(0);
         yield return new WaitForSeconds(0.1f);
      }

      if (!GameManager.TutorialComplete)
      {
         SpawnNextRoad(4);
         yield return new WaitForSeconds(0.1f);

         SpawnNextRoad(0);
         yield return new WaitForSeconds(0.1f);

         SpawnNextRoad(0);
         yield return new WaitForSeconds(0.1f);

         SpawnNextRoad(0);
         yield return new WaitForSeconds(0.1f);
      }

      while (GameState == GameStates.Playing)
      {
         // Level-length estimate: min(level + 30, 500) is split into whole blocks of 40, then the
         // estimate is 52 per block plus 55. Level 1: 31 gives 0 blocks and an estimate of 55.
         // Level 50: 80 gives 2 blocks and 159. From level 470, the cap gives 12 blocks and 679.
         float estimatedTotal = Mathf.Min(CurrentLevel.GetDecryptedInt + ROAD_START_AMOUNT, MAX_ROADS);
         var intervals = (int)estimatedTotal / BOOST_INTERVAL;
         estimatedTotal = intervals * 52 + 55;
         // updateTotal is the divisor RoadComplete uses for PercentComplete.
         updateTotal = estimatedTotal;
         while (!complete)
         {
            int spawns = 0;
            while (spawns <= BOOST_INTERVAL)
            {
               // Each random piece is followed by SpawnWait's pause, trimming and throttling.
               SpawnNextRoad();
               spawns++;

               yield return StartCoroutine(SpawnWait());
            }

            bool set = false;
            while (!set)
            {
               RaycastHit hit;
               // A straight run is placed only when a 100-unit box cast ahead of the last piece's
               // end hits nothing. Otherwise one more random piece is added below and the check
               // repeats.
               if (!Physics.BoxCast(roads.Last().End.position, new Vector3(3, 1f, 1f), roads.Last().End.forward, out hit, Quaternion.identity, 100))
               {
                  SpawnNextRoad(0);
                  yield return StartCoroutine(SpawnWait());

                  for (int i = 0; i < 3; i++)
                  {
                     SpawnNextRoad(1);
                     yield return StartCoroutine(SpawnWait());
                     SpawnNextRoad(10);
                     yield return StartCoroutine(SpawnWait());
                  }

                  SpawnNextRoad(10);
                  yield return StartCoroutine(SpawnWait());
                  SpawnNextRoad(10);
                  yield return StartCoroutine(SpawnWait());

                  // Worked for level 1 without the tutorial: 5 + 41 = 46, the run above adds 9 to
                  // reach 55, and 55 + 6 >= 55 takes the ticket branch, adding 6 more for 61. That
                  // branch places type 13, then four straights with tickets at heights 4, 3.8, 2.2
                  // and 1 (the first three also raise their end collider), then one plain
                  // straight.
                  if (totalRoadsThisLevel + 6 >= estimatedTotal)
                  {
                     SpawnNextRoad(13);
                     yield return StartCoroutine(SpawnWait());

                     var r = SpawnNextRoad(0);
                     r.Ticket.transform.localPosition = new Vector3(0f, 4f, 2f);
                     r.Ticket.gameObject.SetActive(true);
                     r.RaiseEndCollider();
                     yield return StartCoroutine(SpawnWait());

                     r = SpawnNextRoad(0);
                     r.Ticket.transform.localPosition = new Vector3(0f, 3.8f, 2f);
                     r.Ticket.gameObject.SetActive(true);
                     r.RaiseEndCollider();
                     yield return StartCoroutine(SpawnWait());

                     r = SpawnNextRoad(0);
                     r.Ticket.transform.localPosition = new Vector3(0f, 2.2f, 2f);
                     r.Ticket.gameObject.SetActive(true);
                     r.RaiseEndCollider();
                     yield return StartCoroutine(SpawnWait());

                     r = SpawnNextRoad(0);
                     r.Ticket.transform.localPosition = new Vector3(0f, 1f, 2f);
                     r.Ticket.gameObject.SetActive(true);
                     yield return StartCoroutine(SpawnWait());

                     SpawnNextRoad(0);
                     yield return StartCoroutine(SpawnWait());
                  }

                  else
                  {
                     // Otherwise the run ends with three straights, so each cycle adds at least 41
                     // + 12 counted pieces.
                     for (int i = 0; i < 3; i++)
                     {
                        SpawnNextRoad(0);
                        yield return StartCoroutine(SpawnWait());
                     }
                  }

                  set = true;
               }

               if (!set)
               {
                  SpawnNextRoad();
                  yield return StartCoroutine(SpawnWait());
               }
            }

            // totalRoadsThisLevel / estimatedTotal is float division, so 61 / 55 passes in the
            // level 1 example. Below the estimate, the inner loop starts another cycle of 41.
            if (totalRoadsThisLevel / estimatedTotal >= 1f)
            {
               // Fixing updateTotal at the actual count lets the bar reach exactly 1 when every
               // counted piece is completed.
               updateTotal = totalRoadsThisLevel;
               complete = true;
               // The finish piece (type 8) and the next five (a type 9, then straights) are left
               // out of this level's count. The reset of totalRoadsThisLevel to 6 further down
               // counts these six toward the next level.
               SpawnNextRoad(8, false);
               yield return StartCoroutine(SpawnWait());

               // Sets the palette from level % colors1.Length before the level number is raised.
               // After the raise, SetColors computes the same index from level - 1.
               ColorIndex = CurrentLevel.GetDecryptedInt % colors1.Length;

               for (int i = 0; i < 5; i++)
               {
                  SpawnNextRoad(i == 0 ? 9 : 0, false);
                  yield return StartCoroutine(SpawnWait());
               }

               // Waits until the car has completed every counted piece; the SpawnWait call keeps
               // trimming old pieces meanwhile.
               while (roadsComplete < totalRoadsThisLevel)
               {
                  yield return null;
                  yield return StartCoroutine(SpawnWait());
               }

               // The level advances only here. SetColors then repaints from the new level, and the
               // perfect streak restarts.
               CurrentLevel.EncryptedVariable = (CurrentLevel.GetDecryptedInt + 1).ToString();

               SetColors();

               this.Perfect.Streak = 0;
            }
         }

         // Counters for the next level; the outer loop then recomputes the estimate with the
         // raised level.
         roadsComplete = 0;
         totalRoadsThisLevel = 6;
         PercentComplete = 0;
         car.MaxSpeed = CAR_SPEED_START + CurrentLevel.GetDecryptedInt * CAR_SPEED_INCREMENT;
         UpdateProgressBar();

         complete = false;
      }
   }

   private IEnumerator SpawnRoadsRoutine2()
   {
      PerfectIndex = 2;
      totalRoadsThisLevel = 1;
      SpawnFirstRoad(Vector3.zero, Vector3.zero, 9);

      for (int i = 0; i < 4; i++)
      {
         SpawnNextRoad(0);
         yield return new WaitForSeconds(0.1f);
      }

      SpawnNextRoad(5);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(14);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(6);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(3);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(20);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(7);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      for (int i = 0; i < 3; i++)
      {
         SpawnNextRoad(1);
         yield return StartCoroutine(SpawnWait());
      }

      for (int i = 0; i < 3; i++)
      {
         SpawnNextRoad(10);
         yield return StartCoroutine(SpawnWait());
      }

      SpawnNextRoad(8);
      yield return StartCoroutine(SpawnWait());

      ColorIndex = 11;

      SpawnNextRoad(9);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(5);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(17);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return StartCoroutine(SpawnWait());

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(5);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(7);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(2);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      PerfectIndex = 11;
      this.Perfect.Streak = 0;

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);

      SpawnNextRoad(0);
      yield return new WaitForSeconds(0.1f);
   }

   private IEnumerator SpawnWait()
   {
      // After a 0.1 s pause, the oldest piece is faded out and removed when the track exceeds 20
      // pieces (at most one per call). Then it holds while more than 12 counted pieces lie ahead
      // of the completed ones. Example: 20 counted and 7 completed is 13 ahead, so it waits frame
      // by frame until one more piece is completed.
      yield return new WaitForSeconds(0.1f);

      if (roads.Count > ACTIVE_ROADS)
      {
         roads.First().FadeOut(true);
         roads.RemoveAt(0);
      }

      while (totalRoadsThisLevel - RoadsComplete > CAR_MAX_SPEED)
         yield return null;
   }

   private void UpdateProgressBar()
   {
      // The left circle shows the current level in colors1[(level - 1) % n], and the right circle
      // shows the next level in colors1[level % n]. With n = 10, level 10 gives indices 9 and 0,
      // so the palette wraps.
      var level = CurrentLevel.GetDecryptedInt;
      circleLeft.color = colors1[(level - 1) % colors1.Length];
      circleRight.color = colors1[level % colors1.Length];
      circleLeftText.text = level.ToString();
      circleRightText.text = (level + 1).ToString();
   }

   public int PerfectIndex;

   private Road SpawnFirstRoad(Vector3 pos, Vector3 angle, int index = 0)
   {
      // Starts a track at an absolute position and rotation, unlike SpawnNextRoad, which attaches
      // to roads.Last(). It leaves totalRoadsThisLevel unchanged, so SpawnRoadsRoutine sets the
      // count itself.
      var next = FreeRoads.Where(x => x.RoadType == index).FirstOrDefault();
      next.transform.SetParent(rootRoads);
      next.transform.position = pos;
      next.transform.eulerAngles = angle;
      roads.Add(next);
      FreeRoads.Remove(next);

      next.Set(SpawnHeight);

      return next;
   }

   private Road SpawnNextRoad(int index = -1, bool countTotal = true)
   {
      // Index -1 asks GetNextRoadIndex for a random type. Any other index is spawned as given and
      // leaves forceStraight untouched.
      if (index < 0)
      {
         // After a random non-straight piece, the next random request is forced to type 0, so two
         // random non-straight picks never come back to back.
         if (forceStraight)
         {
            index = 0;
            forceStraight = false;
         }

         else
         {
            index = GetNextRoadIndex();

            if (index != 0)
               forceStraight = true;
         }
      }

      var next = FreeRoads.Where(x => x.RoadType == index).FirstOrDefault();

      // When no free piece of this type exists, the index is logged, and the lines after it then
      // dereference null.
      if (next == null)
      {
         Debug.LogError(index);
      }

      next.transform.SetParent(rootRoads);
      // Placing the piece at the last piece's End position and rotation chains the pieces end to
      // end.
      next.transform.position = roads.Last().End.position;
      next.transform.eulerAngles = roads.Last().End.eulerAngles;
      roads.Add(next);
      FreeRoads.Remove(next);

      // Types 16 and 17 lower SpawnHeight before Set, and types 6 and 7 raise it after Set. From
      // SpawnHeight 0, a type 6 piece is set at 0 and the pieces after it at 1. A type 16 piece
      // spawned at 1 is itself set at 0.
      if (index == 16 || index == 17)
      {
         SpawnHeight--;
      }

      next.Set(SpawnHeight);

      if (index == 6 || index == 7)
      {
         SpawnHeight++;
      }

      // countTotal false keeps the finish pieces out of the level count.
      if (countTotal)
         totalRoadsThisLevel++;

      return next;
   }

   private int GetNextRoadIndex()
   {
      // Chooses a random type for SpawnNextRoad from those that are unlocked at this level, free
      // in the pool and off cooldown, preferring a type whose exit path is clear.
      var level = CurrentLevel.GetDecryptedInt;

      List<int> newRoadIndex = new List<int>();
      for (int i = 0; i < prefabRoads.Count; i++)
      {
         // Types 1, 8, 9, 10 and 13 are never chosen at random; the spawn routines place them by
         // index.
         if (i == 1 || i == 8 || i == 9 || i == 10 || i == 13)
            continue;

         // Unlock levels: 14/15 at 5, 6/7 at 10, 20/21 at 15, 16/17 at 20, 18/19 at 25, 22/23 at
         // 50, 11/12 at 75 and 24/25 at 100. Types 0, 2, 3, 4 and 5 are always eligible when a
         // piece is free.
         if ((i == 6 || i == 7) && level < 10)
            continue;

         if ((i == 16 || i == 17) && level < 20)
            continue;

         if ((i == 14 || i == 15) && level < 5)
            continue;

         if ((i == 20 || i == 21) && level < 15)
            continue;

         if ((i == 18 || i == 19) && level < 25)
            continue;

         if ((i == 22 || i == 23) && level < 50)
            continue;

         if ((i == 11 || i == 12) && level < 75)
            continue;

         if ((i == 24 || i == 25) && level < 100)
            continue;


         // FreeRoads is searched by RoadType using the prefab position i, so a prefab's position
         // and its pieces' RoadType must agree for that type to be available.
         var road = FreeRoads.Where(x => x.RoadType == i).FirstOrDefault();

         if (!doNotUseRoads.ContainsKey(i) && road != null)
            newRoadIndex.Add(i);
      }

      // Cooldowns tick once per call, after the eligibility check, so a stored value n blocks the
      // next n calls and a stored 0 still blocks one. Example: a value of 3 is skipped at 3, 2 and
      // 1, and the entry is dropped when 1 would reach 0.
      Dictionary<int, int> newDoNotUseRoad = new Dictionary<int, int>();
      foreach (var key in doNotUseRoads.Keys)
      {
         if (doNotUseRoads[key] - 1 > 0)
         {
            newDoNotUseRoad.Add(key, doNotUseRoads[key] - 1);
         }
      }
      doNotUseRoads = new Dictionary<int, int>(newDoNotUseRoad);

      int candidate = -1;
      bool found = false;
      RaycastHit hit;

      int bestRoadIndex = 0;
      float farthest = 0f;

      // Candidates are drawn at random without replacement until one has a clear exit or the list
      // runs out.
      while((!found && newRoadIndex.Count > 0))
      {
         int randomIndex = Random.Range(0, newRoadIndex.Count);
         candidate = newRoadIndex[randomIndex];

         newRoadIndex.RemoveAt(randomIndex);

         Road prefabRoad = prefabRoads[candidate].GetComponent<Road>();
         bool blocked = false;

         // Each extraCheck point is placed in the frame of the last piece's End and gets a short
         // 3-unit box cast. Any hit rejects the candidate outright, and it does not become a
         // fallback.
         if (prefabRoad.extraCheck != null && prefabRoad.extraCheck.Count > 0)
         {
            foreach (var check in prefabRoad.extraCheck)
            {
               raycastStartPos = roads.Last().End.transform.position + (roads.Last().End.transform.TransformDirection(check.localPosition));
               raycastDirection = roads.Last().End.transform.TransformDirection(check.forward);
               if (Physics.BoxCast(raycastStartPos, new Vector3(3, 1.1f, 0.1f), raycastDirection, out hit, Quaternion.LookRotation(raycastDirection), 3))
               {
                  blocked = true;
                  break;
               }
            }

         }

         if (blocked)
            continue;

         // The exit probe starts where the candidate's End would sit: the prefab End's offset
         // turned into the frame of the last piece's End, moved back 0.2 along its forward and
         // raised 0.4. The cast then looks 100 units along that exit direction.
         raycastStartPos = roads.Last().End.transform.position + (roads.Last().End.transform.TransformDirection(prefabRoad.End.transform.localPosition)) +
            (roads.Last().End.transform.TransformDirection(prefabRoad.End.transform.forward * -0.2f)) + new Vector3(0f, 0.4f, 0f);
         raycastDirection = roads.Last().End.transform.TransformDirection(prefabRoad.End.transform.forward);

         if (Physics.BoxCast(raycastStartPos, new Vector3(2.6f, 0.5f, 0.1f), raycastDirection, out hit, Quaternion.LookRotation(raycastDirection), 100))
         {
            // A candidate with a blocked exit is kept as a fallback only if its obstacle is
            // farther away than any seen so far.
            if (hit.distance > farthest)
            {
               farthest = hit.distance;
               bestRoadIndex = candidate;
            }
         }
         else
         {
            found = true;
         }
      }

      // With no clear exit, the farthest-blocked candidate is used. If every candidate was
      // rejected, bestRoadIndex stays 0 and a straight is returned.
      if (!found)
      {
         candidate = bestRoadIndex;
      }

      // Cooldown after picking a special type is clamp(base - level, 0, 40). The base is 45 for
      // 6/7, 50 for 14/15, 60 for 16/17, 80 for 20/21, 90 for 18/19, 100 for 22/23 and 150 for
      // 11/12/24/25. Level 10 with type 6 gives 35 calls, and level 100 with type 11 gives 40.
      switch (candidate)
      {
         case 6:
            doNotUseRoads[6] = Mathf.Clamp((45) - level, 0, BOOST_INTERVAL);
            break;
         case 7:
            doNotUseRoads[7] = Mathf.Clamp((45) - level, 0, BOOST_INTERVAL);
            break;
         case 16:
            doNotUseRoads[16] = Mathf.Clamp((60) - level, 0, BOOST_INTERVAL);
            break;
         case 17:
            doNotUseRoads[17] = Mathf.Clamp((60) - level, 0, BOOST_INTERVAL);
            break;
         case 14:
            doNotUseRoads[14] = Mathf.Clamp((50) - level, 0, BOOST_INTERVAL);
            break;
         case 15:
            doNotUseRoads[15] = Mathf.Clamp((50) - level, 0, BOOST_INTERVAL);
            break;
         case 20:
            doNotUseRoads[20] = Mathf.Clamp((80) - level, 0, BOOST_INTERVAL);
            break;
         case 21:
            doNotUseRoads[21] = Mathf.Clamp((80) - level, 0, BOOST_INTERVAL);
            break;
         case 18:
            doNotUseRoads[18] = Mathf.Clamp((90) - level, 0, BOOST_INTERVAL);
            break;
         case 19:
            doNotUseRoads[19] = Mathf.Clamp((90) - level, 0, BOOST_INTERVAL);
            break;
         case 22:
            doNotUseRoads[22] = Mathf.Clamp((100) - level, 0, BOOST_INTERVAL);
            break;
         case 23:
            doNotUseRoads[23] = Mathf.Clamp((100) - level, 0, BOOST_INTERVAL);
            break;
         case 11:
            doNotUseRoads[11] = Mathf.Clamp((150) - level, 0, BOOST_INTERVAL);
            break;
         case 12:
            doNotUseRoads[12] = Mathf.Clamp((150) - level, 0, BOOST_INTERVAL);
            break;
         case 24:
            doNotUseRoads[24] = Mathf.Clamp((150) - level, 0, BOOST_INTERVAL);
            break;
         case 25:
            doNotUseRoads[25] = Mathf.Clamp((150) - level, 0, BOOST_INTERVAL);
            break;
      }

      return candidate;
   }

   public void RoadComplete(Road r)
   {
      // Advances progress for the completed piece r and reacts to the piece after it. r needs a
      // successor in roads; for the last piece, roads[index] is out of range.
      roadsComplete++;
      PercentComplete = roadsComplete / (float)updateTotal;

      var index = roads.IndexOf(r) + 1;
      var road = roads[index];

      // Entering an up piece (6 or 7) raises Height and fades in the pieces on the new layer.
      // Entering a down piece (16 or 17) lowers Height and fades out every piece above it.
      if (road.RoadType == 6 || road.RoadType == 7)
      {
         Height++;
         var nextRoads = roads.Where(r2 => r2.Height == Height);
         foreach (var nextRoad in nextRoads)
         {
            nextRoad.FadeIn(false);
         }
      }
      else if (road.RoadType == 16 || road.RoadType == 17)
      {
         Height--;

         var lastRoads = roads.Where(r2 => r2.Height > Height);
         foreach (var lastRoad in lastRoads)
         {
            lastRoad.FadeOut(false);
         }
      }

      // About 35 % of completions replay the idle clip.
      if (Random.value > 0.65f)
         PlayAnimation("idle");

      // Tickets are 0.8 per piece after the tenth, so 15 completions give 5 × 0.8 = 4. The
      // tutorial's starting count of 3 counts toward this threshold.
      if (roadsComplete > 10)
      {
         CurrentTickets.EncryptedVariable = (CurrentTickets.GetDecryptedFloat + 0.8f).ToString();
      }
   }

   public void SetColors()
   {
      // The palette index is (level - 1) % colors1.Length, floored at 0, so levels 0 and 1 both
      // use entry 0.
      ColorIndex = Mathf.Max(CurrentLevel.GetDecryptedInt - 1, 0) % colors1.Length;

      // Existing pieces are recoloured only in the Prepare state; during play, placed pieces keep
      // their colours.
      if (GameState == GameStates.Prepare)
      {
         foreach (var road in roads)
            road.SetColors();
      }

      UpdateProgressBar();

      // The glow material and all three arrow sets share colors3[ColorIndex].
      materialGlow.color = colors3[ColorIndex];

      foreach (var mat in arrowMaterials1)
         mat.color = colors3[ColorIndex];

      foreach (var mat in arrowMaterials2)
         mat.color = colors3[ColorIndex];

      foreach (var mat in arrowMaterials3)
         mat.color = colors3[ColorIndex];
   }

   public List<Material> arrowMaterials1;
   public List<Material> arrowMaterials2;
   public List<Material> arrowMaterials3;
   /// <summary>
   /// Seconds for which Update leaves each arrow set's glow alone. Update counts them down, and
   /// PrepareGame resets them to 0.
   /// </summary>
   public float arrowOverride1, arrowOverride2, arrowOverride3;
   /// <summary>
   /// Divisor for PercentComplete. It holds the level estimate, then the exact count once the level
   /// end is placed.
   /// </summary>
   private float updateTotal;

   public LineRenderer lineRenderer;

   /// <summary>
   /// Scratch values for the box casts in GetNextRoadIndex.
   /// </summary>
   private Vector3 raycastStartPos;
   private Vector3 raycastDirection;

   /// <summary>
   /// TutorialRoutine sets and clears both flags. TutorialIgnoreLatch stops Update from latching
   /// while the routine controls the latch.
   /// </summary>
   public bool TutorialPause = false;
   public bool TutorialIgnoreLatch = false;

   public void StartTutorial()
   {
      CurrentTutorialStep = 0;
      TutorialPause = false;
      TutorialIgnoreLatch = false;

      // Starting at 3 means TutorialRoutine's first wait ends after one more completion.
      roadsComplete = 3;

      StartCoroutine(TutorialRoutine());
   }

   private IEnumerator TutorialRoutine()
   {
      while (roadsComplete < 4)
         yield return null;

      yield return new WaitForSeconds(0.3f);

      // Pauses until the player latches. Update still allows the latch here because
      // TutorialIgnoreLatch is false.
      TutorialPause = true;

      while (!Car.Latched)
      {
         yield return null;
      }
      // Further latches are blocked, and play resumes until the car is drifting.
      TutorialIgnoreLatch = true;

      TutorialPause = false;

      while (!Car.Drifting)
         yield return null;


      // The release angle is the yaw difference between the car's heading and the heading of the
      // latched pole's road end, wrapped from 0..360 to -180..180 and made positive; 350 becomes
      // -10, then 10. This loop waits until it is at most 14 degrees.
      var releaseAngle = 180f;
      while (releaseAngle > 14)
      {
         var testDirection = Car.transform.InverseTransformDirection(Car.LatchedPole.transform.position - Car.transform.position);

         var testFromQuad = Quaternion.Euler(new Vector3(0, Car.transform.eulerAngles.y, 0));
         var testLatchQuad = Quaternion.Euler(Car.LatchedPole.Road.End.eulerAngles);

         var releaseRotation = Quaternion.FromToRotation(testFromQuad * Vector3.forward, testLatchQuad * Vector3.forward);
         var localReleaseRotation = Car.transform.InverseTransformDirection(releaseRotation.eulerAngles);
         releaseAngle = localReleaseRotation.y;

         if (releaseAngle > 180f)
            releaseAngle -= 360f;

         releaseAngle = Mathf.Abs(releaseAngle);

         yield return null;
      }

      // Loops while the button is down and the angle stays within 15. The release below runs when
      // the player lets go or the car turns past 15 degrees.
      while (Input.GetMouseButton(0) && releaseAngle <= 15)
      {
         var testDirection = Car.transform.InverseTransformDirection(Car.LatchedPole.transform.position - Car.transform.position);

         var testFromQuad = Quaternion.Euler(new Vector3(0, Car.transform.eulerAngles.y, 0));
         var testLatchQuad = Quaternion.Euler(Car.LatchedPole.Road.End.eulerAngles);

         var releaseRotation = Quaternion.FromToRotation(testFromQuad * Vector3.forward, testLatchQuad * Vector3.forward);
         var localReleaseRotation = Car.transform.InverseTransformDirection(releaseRotation.eulerAngles);
         releaseAngle = localReleaseRotation.y;

         if (releaseAngle > 180f)
            releaseAngle -= 360f;

         releaseAngle = Mathf.Abs(releaseAngle);

         yield return null;
      }

      // The routine unlatches itself because Update unlatches only after the tutorial is complete.
      // The pole is marked unlatched and disabled first.
      Car.LatchedPole.Latched = false;
      Car.LatchedPole.SetDisable();
      Car.Unlatch();

      TutorialPause = true;

      // Step 1 lasts at least one second and until the button is released. Step 2 then waits 0.3 s
      // and for the mini game to regain priority and interaction before both flags clear.
      CurrentTutorialStep++;

      var startTime = Time.time;
      while (Input.GetMouseButton(0) || Time.time - startTime < 1)
         yield return null;

      CurrentTutorialStep++;

      yield return new WaitForSeconds(0.3f);

      while (!TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
         yield return null;

      TutorialPause = false;
      TutorialIgnoreLatch = false;
   }

   public enum GameStates
   {
      /// <summary>
      /// None is the default value. Prepare covers the menu and setup, Playing enables latching
      /// input and random spawning, and GameOver is set by GameOver().
      /// </summary>
      None,
      Prepare,
      Playing,
      GameOver,
   }
}
