/*
 * Controls one reusable road segment under SlingGameManager. The segment keeps its own copies of
 * the manager's materials, recolours them from the manager's palette, and animates them between a
 * translucent state and an opaque state. Set prepares a segment for reuse and fades it in while
 * sliding it vertically into place. FadeOut fades it back and, on its last fade, puts it in the
 * manager's FreeRoads pool; Reset does the same at once. Car trigger exits are counted in
 * arrowTriggersHit, which drives effects for each road type and, past TriggerCount, hands the car
 * this road's end transform. Awake must run before Set, because Set, SetColors and the fade
 * routines use the materials it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Road : MonoBehaviour
{
    /// <summary>
    /// Alpha of the faded colour-1 material, which the fade routines animate, so it follows fade
    /// progress: 0 when hidden, 0.2 when faded, 1 when fully shown.
    /// </summary>
    public float TrailAlpha { get { return materialFadedColor1.color.a; } }

    /// <summary>
    /// Target transform given to the car once the road's triggers are done, also exposed through
    /// End.
    /// </summary>
    [SerializeField]
    private Transform end;
    /// <summary>
    /// Collider whose size RaiseEndCollider changes; disabled on completion and re-enabled by Set.
    /// </summary>
    [SerializeField]
    private BoxCollider endCollider;
    [SerializeField]
    private Pole pole;

    [SerializeField]
    private List<MeshRenderer> color1Meshes;
    [SerializeField]
    private List<MeshRenderer> color2Meshes;
    [SerializeField]
    private List<MeshRenderer> doorMeshes;
    [SerializeField]
    private List<GameObject> doors;
    [SerializeField]
    private SpriteRenderer arrowsSprite;
    [SerializeField]
    private MeshRenderer arrowsBase;
    /// <summary>
    /// At least two systems are expected; FireCannonsDelayed scales the first child of entries 0
    /// and 1.
    /// </summary>
    [SerializeField]
    private List<ParticleSystem> cannons;
    [SerializeField]
    private List<BoxCollider> boxColliders;
    /// <summary>
    /// For type 10, Set and SetMeshMaterials index this by position, so Set needs at least four
    /// entries. Each mesh needs two material slots.
    /// </summary>
    [SerializeField]
    private List<MeshRenderer> arrowMeshes;
    [SerializeField]
    private Transform meshesTransform;
    [SerializeField]
    private List<MeshRenderer> cannonMeshes;
    public List<Transform> extraCheck;

    /// <summary>
    /// Selects behaviour in Awake, Set, SetMeshMaterials and OnTriggerExit. It must already hold
    /// its final value in Awake, because boostDoors is only created there for type 1.
    /// </summary>
    public int RoadType;
    public int Height;
    public Ticket Ticket;
    /// <summary>
    /// True while Height is above the manager's Height. Such roads stay at 0.2 alpha on the faded
    /// materials instead of turning opaque.
    /// </summary>
    public bool Faded;
    /// <summary>
    /// Number of arrow-step exits before an exit completes the road. With 3, exits 1 to 3 are steps
    /// and exit 4 completes the road.
    /// </summary>
    public int TriggerCount;

    private bool doorsOpen;
    private Color color1;
    private Color color2;
    private Color color3;
    private Color color1Faded;
    private Color color2Faded;
    private Color color3Faded;
    /// <summary>
    /// Counts car trigger exits since the last Set, or since a non-playing pass reset it.
    /// </summary>
    private int arrowTriggersHit;
    private Texture roadTexture;
    private Material materialOpaqueColor1;
    private Material materialFadedColor1;
    private Material materialOpaqueColor2;
    private Material materialFadedColor2;
    private Material materialGlow1;
    private Material materialGlow2;
    private Material roadCheckered;
    private Material boostDoors;
    /// <summary>
    /// Set by RaiseEndCollider and cleared on completion or Reset, which restore the default
    /// collider box.
    /// </summary>
    private bool raised;
    /// <summary>
    /// Local position the slide animations return the meshes to, so that repeated fades do not
    /// drift.
    /// </summary>
    private Vector3 meshesStartPos;

    /// <summary>
    /// Clones each template so recolouring this road never changes the manager's shared materials
    /// or other roads.
    /// </summary>
    private void Awake()
    {
        materialOpaqueColor1 = new Material(Singleton<SlingGameManager>.Instance.MaterialOpaque);
        materialFadedColor1 = new Material(Singleton<SlingGameManager>.Instance.MaterialFade);
        materialOpaqueColor2 = new Material(Singleton<SlingGameManager>.Instance.MaterialOpaque);
        materialFadedColor2 = new Material(Singleton<SlingGameManager>.Instance.MaterialFade);
        materialGlow1 = new Material(Singleton<SlingGameManager>.Instance.MaterialGlow);
        materialGlow2 = new Material(Singleton<SlingGameManager>.Instance.MaterialGlow);
        // Only type 1 gets a door material, and every later use is guarded by the same type check.
        if (RoadType == 1) boostDoors = new Material(Singleton<SlingGameManager>.Instance.MaterialOpaque);
        meshesStartPos = meshesTransform.localPosition;
    }

    /// <summary>
    /// Reinitialises a pooled road at height h. It stops leftover fades or arrow shifts, clears the
    /// trigger count, re-arms the end collider and fades in from zero on translucent materials.
    /// </summary>
    public void Set(int h)
    {
        StopAllCoroutines();
        meshesTransform.localPosition = meshesStartPos;
        Faded = Height > Singleton<SlingGameManager>.Instance.Height;
        arrowTriggersHit = 0;
        endCollider.enabled = true;
        Height = h;
        SetColors();
        SetMeshMaterials(true);
        FadeIn(true);
        switch (RoadType)
        {
            case 0: Ticket.gameObject.SetActive(false); break;
            // Door i is placed at 60 + i*45 degrees, the open end of ToggleDoors' range; door 0 at
            // 60 and door 1 at 105.
            case 1: for (int i = 0; i < doors.Count; i++) doors[i].transform.localEulerAngles = new Vector3(0f, 60f + i * 45f, 0f); doorsOpen = true; break;
            // Re-enables boxes that a car exit disabled on the previous use.
            case 9: foreach (BoxCollider box in boxColliders) box.enabled = true; break;
            // Undoes ShiftArrows by placing arrows 0 to 3 at z 0.5, 1.5, 2.5 and 3.5.
            case 10: for (int i = 0; i < 4; i++) { arrowMeshes[i].transform.localPosition = new Vector3(0f, 0f, 0.5f + i * 1f); arrowMeshes[i].transform.localEulerAngles = new Vector3(270f, 0f, -90f); } break;
        }
        if (pole != null) pole.Set();
    }

    public void FireCannons()
    {
        StartCoroutine(FireCannonsDelayed(0f));
    }

    /// <summary>
    /// Volume is full while playing and 0.3 in other states. The wind plays once after the delay,
    /// then five pulses follow.
    /// </summary>
    private IEnumerator FireCannonsDelayed(float delay)
    {
        float vol = Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Playing ? 1f : 0.3f;
        Transform cannon1 = cannons[0].transform.GetChild(0);
        Transform cannon2 = cannons[1].transform.GetChild(0);
        yield return new WaitForSeconds(delay);
        AudioManager.Play("GameSounds/Wind", SoundType.SFX, vol, null, false, false, false, 2f, 2f, 1f);
        for (int i = 0; i < 5; i++)
        {
            float startTime = Time.time;
            float percent = 0f;
            // Each pulse stretches for 0.2 s from 1.5 to (1.8, 1.8, 1.2), then snaps back in 0.04
            // s. Lerp clamps percent above 1, so each phase ends exactly on its target scale.
            Vector3 startScale = new Vector3(1.5f, 1.5f, 1.5f);
            Vector3 endScale = new Vector3(1.8f, 1.8f, 1.2f);
            while (percent < 1f)
            {
                percent = (Time.time - startTime) / 0.2f;
                cannon1.localScale = Vector3.Lerp(startScale, endScale, percent);
                cannon2.localScale = Vector3.Lerp(startScale, endScale, percent);
                yield return null;
            }
            startTime = Time.time;
            percent = 0f;
            while (percent < 1f)
            {
                percent = (Time.time - startTime) / 0.04f;
                cannon1.localScale = Vector3.Lerp(endScale, startScale, percent);
                cannon2.localScale = Vector3.Lerp(endScale, startScale, percent);
                yield return null;
            }
            // Particles only restart when the first system has stopped, so the pulses do not
            // restart emission that is still running.
            if (!cannons[0].isPlaying) foreach (ParticleSystem cannon in cannons) cannon.Play();
            AudioManager.Play("GameSounds/Cannon", SoundType.SFX, vol, null, false, false, false, 2f, 2f, 1f);
        }
    }

    /// <summary>
    /// Rotates each door over 0.25 s between 0 and 60 degrees, keeping its i*45 offset. doorsOpen
    /// changes only at the end.
    /// </summary>
    private IEnumerator ToggleDoors(bool open)
    {
        float percent = 0f;
        float startTime = Time.time;
        float startRot = open ? 0f : 60f;
        float endRot = open ? 60f : 0f;
        while (percent < 1f)
        {
            percent = (Time.time - startTime) / 0.25f;
            for (int i = 0; i < doors.Count; i++) doors[i].transform.localEulerAngles = Vector3.Lerp(new Vector3(0f, startRot + i * 45f, 0f), new Vector3(0f, endRot + i * 45f, 0f), percent);
            yield return null;
        }
        doorsOpen = open;
    }

    /// <summary>
    /// Reads the three palette colours at the manager's ColorIndex and builds zero-alpha twins used
    /// as fade starts. Both glow materials take colours 2 and 3 rather than colour 1.
    /// </summary>
    public void SetColors()
    {
        color1 = Singleton<SlingGameManager>.Instance.colors1[Singleton<SlingGameManager>.Instance.ColorIndex];
        color2 = Singleton<SlingGameManager>.Instance.colors2[Singleton<SlingGameManager>.Instance.ColorIndex];
        color3 = Singleton<SlingGameManager>.Instance.colors3[Singleton<SlingGameManager>.Instance.ColorIndex];
        color1Faded = new Color(color1.r, color1.g, color1.b, 0f);
        color2Faded = new Color(color2.r, color2.g, color2.b, 0f);
        color3Faded = new Color(color3.r, color3.g, color3.b, 0f);
        materialOpaqueColor1.color = color1;
        materialFadedColor1.color = color1Faded;
        materialOpaqueColor2.color = color2;
        materialFadedColor2.color = color2Faded;
        materialGlow1.color = color2;
        materialGlow2.color = color3;
        if (RoadType == 1) boostDoors.color = color1;
        // The first call reads the prefab's material. After SetMeshMaterials has run, it reads
        // this road's own material, which already carries the copied texture, scale and offset.
        roadTexture = color1Meshes[0].sharedMaterial.GetTexture("_MainTex");
        // Without a texture, the road materials keep whatever texture they already had.
        if (roadTexture)
        {
            Vector2 roadTextureScale = color1Meshes[0].sharedMaterial.GetTextureScale("_MainTex");
            Vector2 roadTextureOffset = color1Meshes[0].sharedMaterial.GetTextureOffset("_MainTex");
            materialOpaqueColor1.SetTexture("_MainTex", roadTexture);
            materialOpaqueColor1.SetTextureScale("_MainTex", roadTextureScale);
            materialOpaqueColor1.SetTextureOffset("_MainTex", roadTextureOffset);
            materialFadedColor1.SetTexture("_MainTex", roadTexture);
            materialFadedColor1.SetTextureScale("_MainTex", roadTextureScale);
            materialFadedColor1.SetTextureOffset("_MainTex", roadTextureOffset);
        }
    }

    /// <summary>
    /// Swaps every renderer between the translucent materials (true) and the opaque or glow ones
    /// (false). Fade routines switch to translucent before animating alpha.
    /// </summary>
    private void SetMeshMaterials(bool fadeMaterials)
    {
        foreach (MeshRenderer renderer in color1Meshes) renderer.sharedMaterial = fadeMaterials ? materialFadedColor1 : materialOpaqueColor1;
        foreach (MeshRenderer renderer in color2Meshes) renderer.sharedMaterial = fadeMaterials ? materialFadedColor2 : materialOpaqueColor2;
        if (RoadType == 1)
        {
            arrowsSprite.sharedMaterial = fadeMaterials ? materialFadedColor2 : materialGlow1;
            arrowsBase.sharedMaterial = fadeMaterials ? materialFadedColor2 : materialGlow2;
            foreach (MeshRenderer renderer in doorMeshes) renderer.sharedMaterial = fadeMaterials ? materialFadedColor1 : boostDoors;
        }
        else if (RoadType == 8)
        {
            // sharedMaterials returns an array copy, so the slots are edited and the array is
            // assigned back. This needs at least two cannon meshes with two slots each.
            Material[] boardMaterials = cannonMeshes[0].sharedMaterials;
            boardMaterials[0] = fadeMaterials ? materialFadedColor1 : materialOpaqueColor1;
            boardMaterials[1] = fadeMaterials ? materialFadedColor2 : materialOpaqueColor2;
            cannonMeshes[0].sharedMaterials = boardMaterials;
            boardMaterials = cannonMeshes[1].sharedMaterials;
            boardMaterials[0] = fadeMaterials ? materialFadedColor1 : materialOpaqueColor1;
            boardMaterials[1] = fadeMaterials ? materialFadedColor2 : materialOpaqueColor2;
            cannonMeshes[1].sharedMaterials = boardMaterials;
        }
        for (int i = 0; i < arrowMeshes.Count; i++)
        {
            Material[] materials = arrowMeshes[i].sharedMaterials;
            // Slot 0 gets a per-index arrow material shared through the manager, so the glow
            // values set in OnTriggerExit show on every road that uses it. Other road types leave
            // slot 0 untouched.
            if (RoadType == 10)
                materials[0] = fadeMaterials ? materialFadedColor2 : Singleton<SlingGameManager>.Instance.arrowMaterials1[i];
            else if (RoadType == 4 || RoadType == 5)
                materials[0] = fadeMaterials ? materialFadedColor2 : Singleton<SlingGameManager>.Instance.arrowMaterials2[i];
            else if (RoadType == 6 || RoadType == 7 || RoadType == 16 || RoadType == 17)
                materials[0] = fadeMaterials ? materialFadedColor2 : Singleton<SlingGameManager>.Instance.arrowMaterials3[i];
            materials[1] = fadeMaterials ? materialFadedColor2 : materialOpaqueColor2;
            arrowMeshes[i].sharedMaterials = materials;
        }
    }

    public void FadeIn(bool first)
    {
        // Recomputed here because Set assigns Height after its own check.
        Faded = Height > Singleton<SlingGameManager>.Instance.Height;
        StartCoroutine(FadeInRoutine(first));
    }

    private IEnumerator FadeInRoutine(bool first)
    {
        // Alpha factor runs from 0 on the first fade, or from 0.2, up to 0.2 if faded or 1
        // otherwise. For example, a first, unfaded fade goes from 0 to 1.
        float start = first ? 0f : 0.2f;
        float finish = Faded ? 0.2f : 1f;
        float startTime = Time.time;
        float percent = 0f;
        Vector3 endPos = meshesTransform.position;
        // Meshes start 12 units below when the road is lower than the manager's Height, otherwise
        // 12 above, and slide to the current position on the first fade only.
        Vector3 startPos = endPos + new Vector3(0f, 12f * (Height < Singleton<SlingGameManager>.Instance.Height ? -1f : 1f), 0f);
        while (percent < 1f)
        {
            percent = (Time.time - startTime) / 1f;
            materialFadedColor1.color = Color.Lerp(color1Faded, color1, start + Singleton<SlingGameManager>.Instance.Curve1.Evaluate(percent) * (finish - start));
            materialFadedColor2.color = Color.Lerp(color2Faded, color2, start + Singleton<SlingGameManager>.Instance.Curve1.Evaluate(percent) * (finish - start));
            if (first) meshesTransform.position = Vector3.Lerp(startPos, endPos, Singleton<SlingGameManager>.Instance.Curve2.Evaluate(percent));
            yield return null;
        }
        // Snaps to the stored local position so that curve overshoot or a last partial frame
        // leaves no offset.
        meshesTransform.localPosition = meshesStartPos;
        // Faded roads stay on translucent materials at 0.2 alpha.
        if (Faded) yield break;
        SetMeshMaterials(false);
        // Only door roads get the glow pulse, which waits for the first trigger exit.
        if (RoadType == 1) StartCoroutine(GlowRoutine());
    }

    public void FadeOut(bool last)
    {
        StartCoroutine(FadeOutRoutine(last));
    }

    /// <summary>
    /// Switches to translucent materials first, because opaque ones would not show the alpha
    /// change.
    /// </summary>
    private IEnumerator FadeOutRoutine(bool last)
    {
        SetMeshMaterials(true);
        // The start level uses Faded from before the recomputation below: 0.2 if it was faded,
        // else 1. It ends at 0 on the last fade or 0.2 otherwise.
        float start = Faded ? 0.2f : 1f;
        float finish = last ? 0f : 0.2f;
        Faded = Height > Singleton<SlingGameManager>.Instance.Height;
        float startTime = Time.time;
        float percent = 0f;
        Vector3 startPos = meshesTransform.position;
        Vector3 endPos = meshesTransform.position + new Vector3(0f, 12f * (Height < Singleton<SlingGameManager>.Instance.Height ? -1f : 1f), 0f);
        // Stops early when the game leaves the Playing state. A last fade still returns the road
        // to the pool after the loop.
        while (percent < 1f && Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Playing)
        {
            percent = (Time.time - startTime) / 1f;
            materialFadedColor1.color = Color.Lerp(color1Faded, color1, start - Singleton<SlingGameManager>.Instance.Curve2.Evaluate(percent) * (start - finish));
            materialFadedColor2.color = Color.Lerp(color2Faded, color2, start - Singleton<SlingGameManager>.Instance.Curve2.Evaluate(percent) * (start - finish));
            // On the last fade the meshes move 12 units away from the manager's Height, the
            // reverse of the fade-in slide.
            if (last) meshesTransform.position = Vector3.Lerp(startPos, endPos, Singleton<SlingGameManager>.Instance.Curve1.Evaluate(percent));
            yield return null;
        }
        if (last)
        {
            meshesTransform.localPosition = meshesStartPos;
            // Same pooling as Reset, but without removing the pole from the manager's Poles.
            Singleton<SlingGameManager>.Instance.FreeRoads.Add(this);
            transform.SetParent(Singleton<SlingGameManager>.Instance.RootFreeRoads);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Car"))
        {
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag.Equals("Car"))
        {
            // Only car exits count. Each exit from any of this road's triggers advances the count
            // once.
            arrowTriggersHit += 1;
            if (RoadType == 1)
            {
                // On the first exit only, the doors close and the car gets its boost.
                if (arrowTriggersHit == 1)
                {
                    StartCoroutine(ToggleDoors(false));
                    Singleton<SlingGameManager>.Instance.Car.Boost();
                }
            }
            else if (RoadType == 8)
            {
                // Exit 1 starts the jump, exit 2 fires the cannons, and every later exit ends the
                // jump and any star power, reverting the camera.
                if (arrowTriggersHit == 1)
                {
                    Singleton<SlingGameManager>.Instance.Car.Jumping = true;
                }
                else if (arrowTriggersHit == 2)
                {
                    FireCannons();
                }
                else
                {
                    Singleton<SlingGameManager>.Instance.Car.Jumping = false;
                    if (Singleton<SlingGameManager>.Instance.Car.starPower)
                    {
                        Singleton<SlingGameManager>.Instance.Car.StarPower(false);
                        Singleton<SlingGameManager>.Instance.GameCamera.Revert();
                    }
                }
            }
            else if (RoadType == 9)
            {
                // Disabled until the next Set re-enables them.
                foreach (BoxCollider box in boxColliders) box.enabled = false;
            }
            else if (RoadType == 10)
            {
                // During Prepare, each exit adds 0.5 to the car's CentreTime instead of moving an
                // arrow.
                if (Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Prepare)
                {
                    Singleton<SlingGameManager>.Instance.Car.CentreTime += 0.5f;
                }
                else if (arrowTriggersHit <= TriggerCount)
                {
                    // Exit n lifts arrow n-1 while n is within TriggerCount.
                    StartCoroutine(ShiftArrows(arrowTriggersHit - 1));
                }
            }
            else if (RoadType == 4 || RoadType == 5)
            {
                if (arrowTriggersHit == 1)
                {
                    // On the first exit every shared arrow material is set to glow 1. Then the
                    // arrow matching this exit is set to 2, so the arrows light up one per exit.
                    Singleton<SlingGameManager>.Instance.arrowOverride2 = 4f;
                    foreach (Material material in Singleton<SlingGameManager>.Instance.arrowMaterials2) material.SetFloat("_Glow", 1f);
                }
                if (arrowTriggersHit <= TriggerCount) Singleton<SlingGameManager>.Instance.arrowMaterials2[arrowTriggersHit - 1].SetFloat("_Glow", 2f);
            }
            else if (RoadType == 6 || RoadType == 7 || RoadType == 16 || RoadType == 17)
            {
                if (arrowTriggersHit == 1)
                {
                    Singleton<SlingGameManager>.Instance.arrowOverride3 = 5f;
                    foreach (Material material in Singleton<SlingGameManager>.Instance.arrowMaterials3) material.SetFloat("_Glow", 1f);
                }
                if (arrowTriggersHit <= TriggerCount) Singleton<SlingGameManager>.Instance.arrowMaterials3[arrowTriggersHit - 1].SetFloat("_Glow", 2f);
            }
            // Exits up to TriggerCount are arrow steps. Only a later exit hands the car the end
            // transform and the End callback.
            if (arrowTriggersHit <= TriggerCount) return;
            Singleton<SlingGameManager>.Instance.Car.SetTargetDirection(end.eulerAngles, end.transform.position, End);
            if (Singleton<SlingGameManager>.Instance.GameState == SlingGameManager.GameStates.Playing)
            {
                // Turning off the end collider keeps further exits from completing the road twice
                // before the next Set.
                endCollider.enabled = false;
                Singleton<SlingGameManager>.Instance.RoadComplete(this);
                if (pole != null) pole.SetDisable();
                if (raised)
                {
                    raised = false;
                    endCollider.center = new Vector3(0f, 0.5f, 0f);
                    endCollider.size = new Vector3(4f, 1f, 0.5f);
                }
            }
            else
            {
                // Outside Playing, the count restarts so the same road can be passed again.
                arrowTriggersHit = 0;
            }
        }
    }

    /// <summary>
    /// The first shift sets the override and raises every type-10 arrow material's glow to 2. Each
    /// call then lifts one arrow 16 units up and 2 units along the car's forward direction over 0.6
    /// s.
    /// </summary>
    private IEnumerator ShiftArrows(int index)
    {
        if (index == 0)
        {
            Singleton<SlingGameManager>.Instance.arrowOverride1 = 3f;
            foreach (Material material in Singleton<SlingGameManager>.Instance.arrowMaterials1) material.SetFloat("_Glow", 2f);
        }
        float startTime = Time.time;
        float percent = 0f;
        Vector3 startPos = arrowMeshes[index].transform.position;
        Vector3 endPos = arrowMeshes[index].transform.position + new Vector3(0f, 16f, 0f) + Singleton<SlingGameManager>.Instance.Car.transform.forward * 2f;
        while (percent < 1f)
        {
            percent = (Time.time - startTime) / 0.6f;
            arrowMeshes[index].transform.position = Vector3.Lerp(startPos, endPos, percent);
            yield return null;
        }
    }

    /// <summary>
    /// Returns the road to the pool at once, cancelling running fades or animations, restoring the
    /// default end collider and removing its pole from the manager's Poles.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();
        if (raised)
        {
            raised = false;
            endCollider.center = new Vector3(0f, 0.5f, 0f);
            endCollider.size = new Vector3(4f, 1f, 0.5f);
        }
        if (Singleton<SlingGameManager>.Instance.Poles.Contains(pole)) Singleton<SlingGameManager>.Instance.Poles.Remove(pole);
        Singleton<SlingGameManager>.Instance.FreeRoads.Add(this);
        transform.SetParent(Singleton<SlingGameManager>.Instance.RootFreeRoads);
        meshesTransform.localPosition = meshesStartPos;
    }

    /// <summary>
    /// Grows the end box from 1 to 8 units tall, with its centre at height 4, so it spans y 0 to 8.
    /// </summary>
    public void RaiseEndCollider()
    {
        raised = true;
        endCollider.center = new Vector3(0f, 4f, 0f);
        endCollider.size = new Vector3(4f, 8f, 0.5f);
    }

    /// <summary>
    /// Holds glow 2 at 1 and pulses glow 1 between 1 and 2, from sin(time/0.5) mapped to 0..1 and
    /// shaped by Curve1, until the first trigger exit. After that, both glows are set to 2.
    /// </summary>
    private IEnumerator GlowRoutine()
    {
        materialGlow2.SetFloat("_Glow", 1f);
        while (arrowTriggersHit < 1)
        {
            float intensity = Mathf.Sin(Time.time / 0.5f);
            materialGlow1.SetFloat("_Glow", 1f + Singleton<SlingGameManager>.Instance.Curve1.Evaluate((intensity + 1f) / 2f) * 1f);
            yield return null;
        }
        materialGlow1.SetFloat("_Glow", 2f);
        materialGlow2.SetFloat("_Glow", 2f);
    }

    public Transform End { get { return end; } }
}
