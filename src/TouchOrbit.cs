/*
 * Orbits the camera around target from touch input. A one-finger drag turns yaw x and pitch y, a
 * pinch changes distance, and each frame eases the camera toward the resulting orbit point. Input
 * is ignored while the store is open or touches are blocked. ShowVenuetarget starts a fly-to mode
 * that eases toward a venue until within 40 units, calls the callback and snaps back to the saved
 * pose. While the player moves and 10 seconds have passed since a touch began, the camera trails
 * behind target at height 25.
 */
using UnityEngine;
using UnityEngine.Events;

public class TouchOrbit : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public float distance = 10.0f;
    public float minimumDistance = 5.0f;
    public float maximumDistance = 100.0f;
    public float xSpeed;
    public float ySpeed;
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;
    public float x = 0.0f;
    public float y = 0.0f;
    public float smoothSpeed = 0.02f;
    public float pinchSpeed;
    public bool showvenue;
    public float venuedistance;
    public bool isActivated;
    public Vector3 position;

    /// <summary>
    /// Countdown in seconds since the last touch began; it is reset to 10 on every new touch.
    /// </summary>
    private float playerDirectionTime = 10.0f;
    private Touch touch;
    private float lastDist;
    private float curDist;
    private Camera gameCamera;
    private GameObject venuetarget;
    private UnityAction venueReached;
    private Vector3 defaultPos;
    private Vector3 defaultRot;
    // Use this for initialization
    void Start()
    {
        gameCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if (CardHunterController.Instance != null && CardHunterController.Instance.uimanger != null)
        {
            if (CardHunterController.Instance.uimanger.isStoreOpen || CardHunterController.Instance.canBlockTouches)
            {
                return;
            }
        }

        playerDirectionTime -= Time.deltaTime;

        if (showvenue)
        {
            Vector3 endpos = venuetarget.transform.position + offset;
            // The camera closes a fixed fraction of the gap per frame: with smoothSpeed 0.02 it
            // covers 2% of the remaining gap each frame, so its speed depends on the frame rate.
            Vector3 currentpos = Vector3.Lerp(transform.position, endpos, smoothSpeed);
            transform.position = currentpos;
            transform.LookAt(venuetarget.transform);

            venuedistance = Vector3.Distance(transform.position, venuetarget.transform.position);

            if (venuedistance <= 40)
            {
                if (venueReached != null)
                {
                    venueReached();
                }
                showvenue = false;
                transform.position = defaultPos;
                transform.localEulerAngles = defaultRot;
            }
        }

        else if (target)
        {
            if (Input.touchCount >= 1)
            {
                var touch = Input.GetTouch(0);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        {
                            if (CardHunterController.Instance != null && CardHunterController.Instance.map != null)
                            {
                                // A new touch caches the player position and clears
                                // IsPlayerMoving, which also stops the trailing mode below.
                                CardHunterController.Instance.map.CachePlayerPos();
                                CardHunterController.Instance.IsPlayerMoving = false;
                            }
                            playerDirectionTime = 10;
                        }
                        break;
                }
            }

            if (Input.touchCount == 1)
            {
                touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Moved)
                {
                    touch = Input.GetTouch(0);
                    // Horizontal drag turns yaw and vertical drag turns pitch with the sign
                    // inverted; a 10 pixel drag with xSpeed 5 adds 1 degree.
                    x += touch.deltaPosition.x * xSpeed * 0.02f;
                    y -= touch.deltaPosition.y * ySpeed * 0.02f;
                }

            }
            if (Input.touchCount > 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    Touch t1 = Input.GetTouch(0);
                    Touch t2 = Input.GetTouch(1);

                    curDist = Vector2.Distance(t1.position, t2.position);
                    // Spreading the fingers shortens distance and pinching them lengthens it, by
                    // the gap between the two deltas times pinchSpeed / 10. lastDist keeps the
                    // spread from the previous frame in which a finger moved.
                    if (curDist > lastDist)
                    {
                        distance -= Vector2.Distance(t1.deltaPosition, t2.deltaPosition) * pinchSpeed / 10;
                    }
                    else
                    {
                        distance += Vector2.Distance(t1.deltaPosition, t2.deltaPosition) * pinchSpeed / 10;
                    }
                    lastDist = curDist;
                }
            }

            if (CardHunterController.Instance!= null && CardHunterController.Instance.IsPlayerMoving && playerDirectionTime <= 0)
            {
                // The camera sits distance units behind target along its forward axis and moves
                // only while it is more than 3 units away.
                position = target.transform.position - target.transform.forward * distance;
                position.y = 25;
                if (Vector3.Distance(transform.position, position) > 3)
                {
                    transform.position = Vector3.Lerp(transform.position, position, 2 * Time.deltaTime);
                }
                transform.LookAt(target);
            }
            else
            {
                distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
                y = ClampAngle(y, yMinLimit, yMaxLimit);

                Quaternion rotation = Quaternion.Euler(y, x, 0);
                // Pitch and yaw rotate a point distance units behind target; distance 10 with both
                // angles at 0 puts it 10 units along negative z from target.
                Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;

                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 5 * Time.deltaTime);
                transform.localPosition = Vector3.Slerp(transform.localPosition, position, 5 * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Clamps dist into [min, max], and if min exceeds max the result is max; dist 3 with bounds 5
    /// and 100 gives 5.
    /// </summary>
    public static float ZoomLimit(float dist, float min, float max)
    {
        if (dist < min)
        {
            dist = min;
        }

        if (dist > max)
        {
            dist = max;
        }

        return dist;
    }

    /// <summary>
    /// Wraps the angle once by 360 before clamping: 370 becomes 10 and stays 10 within -20..80,
    /// while -380 becomes -20.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
        {
            angle += 360;
        }

        if (angle > 360)
        {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Saves the current pose so Update can restore it when the venue is reached; the target
    /// argument sets venuetarget, not the orbit target.
    /// </summary>
    public void ShowVenuetarget(GameObject target, UnityAction _venueReached)
    {
        showvenue = true;
        venuetarget = target;
        defaultPos = transform.position;
        defaultRot = transform.localEulerAngles;
        venueReached = _venueReached;
    }
}
