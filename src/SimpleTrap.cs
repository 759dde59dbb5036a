/*
 * Base behaviour for placeable traps. While a trap is being positioned, it checks the spot, keeps
 * a ground-level range mesh up to date and records why a spot is rejected. When placement ends, it
 * enables the collider only for a valid spot; otherwise it plays an error sound and shows that
 * reason. onPlacingChanged writes reason and stopPlaceMode reads and clears it, so the check must
 * run before placement stops for the message to match. The range mesh is one object shared through
 * GameManager, and it is rebuilt at most every 0.1 seconds using rebuildMeshTimer, which Update
 * advances.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class SimpleTrap : Placeable
{
    public string ES2ID;
    public int costBase;
    public int costUpgrade;
    /// <summary>
    /// Last rejection message from onPlacingChanged; null while the spot is valid and after
    /// stopPlaceMode has shown it.
    /// </summary>
    private string reason;
    public bool triggered;
    public bool canceled;

    /// <summary>
    /// Seconds since the range mesh was last rebuilt; Update adds frame time and onPlacingChanged
    /// resets it to zero on each rebuild.
    /// </summary>
    private float rebuildMeshTimer;
    protected Color validRangeMeshColor = new Color(0.0f, 0.78f, 1.0f, 0.2f);
    /// <summary>
    /// Red at alpha 0.2, the same alpha as the valid colour, used while the spot is rejected.
    /// </summary>
    protected Color invalidRangeMeshColor = new Color(255 / 255.0f, 0 / 255.0f, 0 / 255.0f, 51 / 255.0f);

    public bool limited = true;

    // Use this for initialization
    public virtual void Awake()
    {
    }

    // Update is called once per frame
    public virtual void Update()
    {
        base.Update();
        rebuildMeshTimer += Time.deltaTime;
    }

    public virtual void show(bool visible)
    {

    }

    void OnDespawned()
    {
        base.collider.enabled = false;
    }

    protected override void startPlaceMode()
    {
        base.collider.enabled = false;
    }

    protected override void stopPlaceMode(bool validPlacement)
    {
        // The collider is off during placement (see startPlaceMode) and is switched on here only
        // for a valid spot, so a rejected trap cannot receive trigger events.
        base.collider.enabled = validPlacement;
        GameManager.instance.rangeMesh.SetActive(false);
        if (!validPlacement)
        {
            // play error sound, show message why
            AudioController.Play("placeError");
            GameManager.instance.showToastMessage(reason);
            reason = null;
        }
    }

    protected override bool onPlacingChanged()
    {
        bool valid = true;
        // Casts from one unit above the trap straight down for two units, so a floor up to one
        // unit below the trap counts; no hit on the current floor layers means the spot is
        // rejected as outdoors or inside a wall.
        Ray ray = new Ray(transform.position + new Vector3(0.0f, 1.0f, 0.0f), new Vector3(0.0f, -1.0f, 0.0f));
        RaycastHit[] hits = Physics.RaycastAll(ray, 2.0F, GameManager.instance.currentFloorLayerMask);

        if (hits.Length == 0)
        {
            valid = false;
            reason = "Can't place outdoors or in walls";
        }

        // Later checks overwrite reason, so when several fail the last failing check's message is
        // shown; a spot too close to both a defender and a trap reports the trap message.
        for (int i = 0; i < GameManager.instance.currentDefenders.Count; i++)
        {
            if (Vector3.Distance(this.transform.position, GameManager.instance.currentDefenders[i].transform.position) < GameManager.instance.defenderMinCloseness)
            {
                valid = false;
                reason = "Too close to ReKillers";
                break;
            }
        }

        // Only traps already in currentTraps are compared; in the subclasses here a trap joins
        // that list in stopPlaceMode after a valid placement.
        for (int i = 0; i < GameManager.instance.currentTraps.Count; i++)
        {
            if (Vector3.Distance(this.transform.position, GameManager.instance.currentTraps[i].transform.position) < GameManager.instance.trapMinCloseness)
            {
                valid = false;
                reason = "Too close to other traps";
                break;
            }
        }

        if (valid)
        {
            reason = null;
            // A rebuild casts dozens of linecasts, so it runs at most every 0.1 seconds; in
            // between, the existing mesh is only moved under the trap at ground height.
            if (rebuildMeshTimer >= 0.1f)
            {
                rebuildMeshTimer = 0.0f;
                DrawTempMesh(validRangeMeshColor);
            }
            else
            {
                GameManager.instance.rangeMesh.transform.localPosition = new Vector3(transform.position.x, 0.0f, transform.position.z);
            }
        }
        else
        {
            if (rebuildMeshTimer >= 0.1f)
            {
                rebuildMeshTimer = 0.0f;
                DrawTempMesh(invalidRangeMeshColor);
            }
            else
            {
                GameManager.instance.rangeMesh.transform.localPosition = new Vector3(transform.position.x, 0.0f, transform.position.z);
            }
        }
        return valid;
    }

    /// <summary>
    /// Any collider entering the trigger drops this trap from the current selection if it is the
    /// selected one.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
    {
        if (GameManager.instance.selectedPlaceable == this)
        {
            GameManager.instance.DeselectCurrentSelection();
        }
    }

    public virtual void OnGameLoaded()
    {

    }

    #region implemented abstract members of Placeable

    public virtual bool isUpgradeable()
    {
        return false;
    }

    public override bool canSelect()
    {
        return true;
    }

    public override void select()
    {

    }

    public override void deselect()
    {
		GameManager.instance.rangeMesh.SetActive(false);
    }

    public override int getCost()
    {
        return costBase;
    }

    public override int getUpgradeCost()
    {
        return costUpgrade;
    }

    public override int getSalePrice()
    {
        return 0;
    }

    public override void relieve()
    {
    }

    public override void upgrade()
    {
    }

    public virtual void syncLevel()
    {

    }
    #endregion

    /// <summary>
    /// Builds a flat polygon of the trap's reach. Rays as long as the SphereCollider radius are
    /// cast from the trap centre every 0.1 radians, and each is cut short where it hits the Walls
    /// layer. The end points become the polygon's vertices. With angleDelta 0.1 the loop covers
    /// angles 0 to about 6.2, giving about 63 points.
    /// </summary>
    protected virtual void DrawTempMesh(Color color, bool fadeOut = false)
    {
        List<Vector2> points = new List<Vector2>();
        points.Clear();

        float angleDelta = 0.1f;
        float range = this.GetComponent<SphereCollider>().radius;

        float angle = 0.0f;
        // previousPoint is never changed in the loop: it stays the trap centre at height 0.1, so
        // every ray starts there and each vertex is stored as an offset from it.
        Vector3 previousPoint = transform.position;
        previousPoint.y = 0.1f;

        while (angle < (Mathf.PI * 2.0f))
        {
            RaycastHit hit;

            Vector3 currentPoint = new Vector3((range * Mathf.Cos(angle)) + previousPoint.x, 0.05f, (range * Mathf.Sin(angle)) + previousPoint.z);

            if (Physics.Linecast(previousPoint, currentPoint, out hit, 1 << LayerMask.NameToLayer("Walls")))
            {
                currentPoint.x = hit.point.x;
                currentPoint.z = hit.point.z;
            }

            points.Add(new Vector2(currentPoint.x - previousPoint.x, currentPoint.z - previousPoint.z));
            angle += angleDelta;
        }

        Vector2[] p = points.ToArray();

        if (p.Length < 2)
        {
            return;
        }

        // Determine Winding Order of polygon.
        Utils.Geometry.Polygon poly = Utils.Geometry.Convexity(p, false);
        // Reversed so the points reach Triangulator in a consistent order whenever Convexity
        // reports clockwise-concave or cannot decide.
        if (poly == Utils.Geometry.Polygon.ConcaveClockwise || poly == Utils.Geometry.Polygon.Unknown)
        {
            System.Array.Reverse(p);
        }

        Triangulator tr = new Triangulator(p);
        int[] indices = tr.Triangulate();

        // Create the Vector3 vertices
        Vector3[] vertices = new Vector3[p.Length];
        for (int i = 0; i < vertices.Length; i++) vertices[i] = new Vector3(p[i].x, 0.05f, p[i].y);

        // Create the mesh
        Destroy(GameManager.instance.rangeMesh.GetComponent<MeshFilter>().sharedMesh);
        // The previous shared mesh is destroyed just before this, so repeated rebuilds do not
        // leave old meshes behind.
        Mesh msh = new Mesh();
        GameManager.instance.rangeMesh.GetComponent<MeshFilter>().sharedMesh = msh;
        msh.vertices = vertices;
        msh.triangles = indices;

        msh.RecalculateBounds();

        // The vertices are offsets from the centre, so the mesh object is placed at the trap
        // centre on the ground.
        GameManager.instance.rangeMesh.transform.localPosition = new Vector3(previousPoint.x, 0.0f, previousPoint.z);

        // A newly shown mesh starts fully transparent and fades to 0.3 over 0.1 seconds; an
        // already visible one only tweens to the new colour, so switching between valid and
        // invalid colours blends.
        if (!GameManager.instance.rangeMesh.activeSelf)
        {
            GameManager.instance.rangeMesh.SetActive(true);
            MeshRenderer renderer = GameManager.instance.rangeMesh.GetComponent<MeshRenderer>();
            renderer.sharedMaterial.color = new Color(color.r, color.g, color.b, 0.0f);
			if( !fadeOut ) {
				iTween.FadeTo(GameManager.instance.rangeMesh, iTween.Hash("amount", 0.3f, "time", 0.1f));
			}
        }
		else
		{
			if(!fadeOut) {
				iTween.ColorTo(GameManager.instance.rangeMesh, iTween.Hash("color", color, "time", 0.1f));
			}
		}
		// With fadeOut the mesh is tweened to transparent over 0.3 seconds after a 0.5 second
		// delay; it stays active here.
		if( fadeOut ) {
			iTween.ColorTo(GameManager.instance.rangeMesh, iTween.Hash("name", "fadeOutRangeMesh", "color", new Color(color.r, color.g, color.b, 0.0f), "time", 0.3f, "delay", 0.5f));
		}
     }
}
