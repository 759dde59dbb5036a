/*
 * Drives a top-down camera from touch gestures. A one-finger drag pans across the GroundPlane
 * layer, a pinch changes the height, and LateUpdate eases x and z toward an optional target. The
 * gesture handlers and LateUpdate do nothing while locked is set or the tutorial is active.
 * GameManager events switch locked on and off. Panning is clamped to the maxLeft, maxRight,
 * maxDown and maxUp box, and height is clamped between minZoomHeight and maxZoomHeight.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	public float panningSpeed;
	public float panVelocityDrag;
	
	public float followDamping;

	public float screenEdgeWidth;
	
	public float cinemaStartHeight = 14;
	public float minZoomHeight = 12;
	public float maxZoomHeight = 22;
	
	public float maxRight = 80;
	public float maxLeft = -70;
	
	public float maxUp = 70;
	public float maxDown = -60;
	
	private float xVel;
	private float zVel;
	
	public float startingZoomHeight = 22;

	/// <summary>
	/// This is the transform that LateUpdate follows, and null means the camera does not follow
	/// anything.
	/// </summary>
	private Transform targetT;
    
	Vector3 offsetFromTarget;

	private Vector3 panVelocity;
    private Vector3 touchStartPosition;
    private Vector3 touchCurrentPosition;
    
    private Transform t;
    
    public ScreenOverlay clownOverlay;
    public ScreenOverlay clawOverlay;
    
	public bool locked = true;

    /// <summary>
    /// Screen point of the last processed drag position. Each drag move adds its delta to it.
    /// </summary>
    Vector2 newDragStartPoint;
    
    /// <summary>
    /// Set when a pinch begins so that the first pinch move after it is dropped.
    /// </summary>
    bool ignoreFirstPinchMoveBug = false;
	
    /// <summary>
    /// Write-only. It stores the object's transform, or stops following when given null.
    /// </summary>
    public GameObject target
    {
        set
        {
            if (value != null)
            {
                targetT = value.transform;
            }
            else
            {
                targetT = null;
            }
        }
    }

    void Awake()
    {
        t = transform;
    }

    void Start()
    {
        //Set the initial zoomed out height
		t.position = new Vector3(t.position.x, startingZoomHeight, t.position.z);
        
    }

    void OnEnable()
    {
        FingerGestures.OnPinchBegin += FingerGestures_OnPinchBegin;
        FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
        FingerGestures.OnPinchEnd += FingerGestures_OnPinchEnd;
        FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		
		// These subscriptions read GameManager.instance without a check, so the manager must
		// already exist when the camera is enabled.
		GameManager.instance.onStateEnter += OnGameStateEnter;
        GameManager.instance.onStateExit += OnGameStateExit;
        GameManager.instance.onPlaceModeStarted += OnPlaceModeStarted;
        GameManager.instance.onPlaceModeStopped += OnPlaceModeStopped;
    }

    void OnDisable()
    {
        FingerGestures.OnPinchBegin -= FingerGestures_OnPinchBegin;
        FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
        FingerGestures.OnPinchEnd -= FingerGestures_OnPinchEnd;
        FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
        
        // The Unity null check skips unsubscribing when the manager is missing or destroyed.
        if(GameManager.instance)
        {
            GameManager.instance.onStateEnter -= OnGameStateEnter;
            GameManager.instance.onStateExit -= OnGameStateExit;
            GameManager.instance.onPlaceModeStarted -= OnPlaceModeStarted;
            GameManager.instance.onPlaceModeStopped -= OnPlaceModeStopped;
        }
    
    }

    void Update()
    {
        if (locked)
        {
            return;
        }
    }

    bool GUIContainsPosition(Vector3 position)
    {
        return false;
    }

    void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        if(locked || GameManager.instance.tutorial.gameObject.activeSelf)
            return; 

        ignoreFirstPinchMoveBug = true;
    }

    void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        // The same branch also clears the flag, so a move that is blocked by the lock or the
        // tutorial uses it up as well.
        if(locked || ignoreFirstPinchMoveBug || GameManager.instance.tutorial.gameObject.activeSelf)
		{		
			ignoreFirstPinchMoveBug = false;
			return;
		}
        
        // A positive delta lowers the camera. For example, delta 50 moves it down 2 units, from 20
        // to 18, and from 13 it would reach 11 and be clamped to 12.
        t.Translate(0, delta * -0.04f, 0, Space.World);

        if(t.position.y < minZoomHeight)
        {
            t.position = new Vector3(t.position.x , minZoomHeight, t.position.z);
        }
        
        if(t.position.y > maxZoomHeight)
        {
            t.position = new Vector3(t.position.x , maxZoomHeight, t.position.z);
        }
        
    }

    void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
    {

    }

    void FingerGestures_OnFingerDoubleTap(int fingerIndex, Vector2 fingerPos)
    {
		if(locked || GameManager.instance.tutorial.gameObject.activeSelf)
            return; 
		
        Ray ray = Camera.main.ScreenPointToRay(fingerPos);
        RaycastHit hit;
        if(Physics.Raycast(ray, out hit, 500, 1 << LayerMask.NameToLayer("GroundPlane")))
        {
            Vector3 moveTo = (hit.point) + new Vector3(0, minZoomHeight, 0);
            
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
                                                    "position", moveTo, 
                                                    "time", 0.35f,
                                                    "easeType", iTween.EaseType.easeOutQuad));
        }
    }
    
    void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
		if(locked || GameManager.instance.tutorial.gameObject.activeSelf)
            return; 
        
  		// A drag made while another finger is down is ignored, so only single-touch drags pan the
  		// camera.
  		if(FingerGestures.Touches.Count > 1)
  			return;
		
        newDragStartPoint = startPos;
    }

    
    void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
		if(locked || GameManager.instance.tutorial.gameObject.activeSelf)
            return; 

		if(FingerGestures.Touches.Count > 1)
			return;
		
        // The new finger position is rebuilt from the stored point plus this delta, not read from
        // fingerPos.
        Vector2 fakeFingerPos = newDragStartPoint + delta;
        
        Ray ray = Camera.main.ScreenPointToRay(newDragStartPoint);
        RaycastHit hit1;
        Physics.Raycast(ray, out hit1, 500, 1 << LayerMask.NameToLayer("GroundPlane"));
        
        ray = Camera.main.ScreenPointToRay(fakeFingerPos);
        RaycastHit hit2;
        Physics.Raycast(ray, out hit2, 500, 1 << LayerMask.NameToLayer("GroundPlane"));
        
        // This is the ground point under the old position minus the one under the new position.
        // Moving by it keeps the same ground spot under the finger, so dragging right moves the
        // camera left.
        Vector3 deltaTrans = hit1.point - hit2.point;
        
        // Move the camera using that delta amount
        t.Translate(deltaTrans, Space.World);
        
        // Each axis is clamped separately. With the defaults, x stays within -70..80 and z within
        // -60..70, and the height is not touched.
        if(t.position.x < maxLeft)
        {
            t.position = new Vector3(maxLeft, t.position.y, t.position.z);
        }
        
        if(t.position.x > maxRight)
        {
            t.position = new Vector3(maxRight, t.position.y, t.position.z);
        }
        
        if(t.position.z < maxDown)
        {
            t.position = new Vector3(t.position.x, t.position.y, maxDown);
        }
        
        if(t.position.z > maxUp)
        {
            t.position = new Vector3(t.position.x, t.position.y, maxUp);
        }
        
        // Carries the point forward so that the next delta is measured from here.
        newDragStartPoint = fakeFingerPos;
    }

    private void OnGameStateEnter(GameManager.State state)
    {
        // Entering PlayingZone unlocks the camera, and entering any other state locks it.
        if (state == GameManager.State.PlayingZone)
        {
            locked = false;
        }
        else
        {
            locked = true;
        }
    }

    private void OnGameStateExit(GameManager.State state)
    {
        // Leaving PlayingZone locks the camera, and leaving any other state changes nothing.
        if (state == GameManager.State.PlayingZone)
        {
            locked = true;
        }
    }

    private void OnPlaceModeStarted()
    {
        // Place mode locks the camera while it runs, and stopping place mode unlocks it regardless
        // of the current game state.
        locked = true;
    }

    private void OnPlaceModeStopped()
    {
        locked = false;
    }

    void LateUpdate()
    {
        if(locked || GameManager.instance.tutorial.gameObject.activeSelf) 
        {
            return;
        }
        
        //Follow
        if (targetT)
        {
            // SmoothDamp eases x and z toward the target over about followDamping seconds and
            // keeps its velocities in xVel and zVel between frames. The height is left as it is,
            // so the pinch zoom holds.
            Vector3 point = new Vector3(Mathf.SmoothDamp(t.position.x, targetT.position.x, ref xVel, followDamping), t.position.y, Mathf.SmoothDamp(t.position.z, targetT.position.z, ref zVel, followDamping));
			
            t.position = point;
        }
        
    }

   
}
