/*
 * Drives a character that moves through a NavMeshAgent2D. It caches the character's components,
 * holds the movement and input flags shared with subclasses, and in UpdateAnim_01 picks an
 * Animator state, a nav speed and a facing from those flags. Subclasses override the empty virtual
 * hooks and call them each frame. InitScripts must run before BasicResetData or any update,
 * because those use the cached transform, agent and Animator. Physics callbacks set isOnGround
 * from contact with an object named "Land", and forward trigger and collision events to
 * LevelManager only while its canPlay is set.
 */
using UnityEngine;
using DG.Tweening;

public class FairyManager : MonoBehaviour {
    /// <summary>
    /// Overwritten by each Awake, so the last instance to wake is the one other scripts such as the
    /// camera read.
    /// </summary>
    public static FairyManager _instance;

    [HideInInspector]
    public Vector3 startPos;
    [HideInInspector]
    public Transform thisTransform;
    [HideInInspector]
    public NavMeshAgent2D navAgent;
    [HideInInspector]
    public bool canPlay;
    [HideInInspector]
    public bool canMove;
    [HideInInspector]
    public bool isInControl;
    [HideInInspector]
    public bool isUsingMagic;
    [HideInInspector]
    public bool isFixingFly;
    [HideInInspector]
    public Vector3 moveTarget;



    /// <summary>
    /// Allocated with four entries in Awake; setMoveRange and the camera read x from entries 0 and
    /// 1 and y from entries 2 and 3.
    /// </summary>
    [HideInInspector]
    public Vector2[] screenBorders;
    /// <summary>
    /// Entry 0 is the minimum corner and entry 1 the maximum; it is not allocated here, so a
    /// subclass must create it before setMoveRange runs.
    /// </summary>
    [HideInInspector]
    public Vector2[] fairyMoveRange;

    [HideInInspector]
    public bool isMovingToNext;

    public Transform modelTr;
    protected Animator fairyAnim;
    /// <summary>
    /// +1 faces right and -1 faces left; multiplied by 90 to give the model's Y rotation.
    /// </summary>
    public float faceDir;

    public bool isOnGround;

    private float walkSpeed;
    private float runSpeed;
    private float flySpeed;

    public Camera activeCamera;

    public int touchStatus;

    /// <summary>
    /// runTimer counts time spent dragging on the ground; while it stays at or below runTime,
    /// UpdateAnim_01 keeps the walk state and speed.
    /// </summary>
    protected float runTime;
    protected float runTimer;
    /// <summary>
    /// touchTimer counts how long the pointer has been held; passing touchTime turns a press into a
    /// drag in the subclasses.
    /// </summary>
    protected float touchTime;
    public float touchTimer;

    public virtual void InitData () {

    }

    public virtual void ResetData () {

    }

    public virtual void UpdateData_01 () {

    }
    public virtual void UpdateData_02 () {

    }

    public virtual void UpdateData_03 () {

    }
    public virtual void UpdateData_04 () {

    }

    public virtual void FixFly () {

    }

    public virtual void FixFlyForGoblin () {

    }

    public virtual void FallingDown () {

    }
    public virtual void StraightFallDown () {
    }
    

    public virtual void ForceToStop () {

    }

    public virtual void UseMagic () {

    }

    void Awake () {
        _instance = this;
        screenBorders = new Vector2[4];
    }

    public void InitScripts () {
        thisTransform = transform;
        navAgent = thisTransform.GetComponent<NavMeshAgent2D> ();
        modelTr = thisTransform.Find ("Fairy");
        fairyAnim = thisTransform.GetComponent<Animator> ();

        runTime = 3;

        touchTime = 0.6f;


        walkSpeed = 2;
        runSpeed = 6;
        flySpeed = 3.5f;


    }

    /// <summary>
    /// Order matters: the agent is disabled before the transform is moved, SetDestination
    /// re-enables it, and Warp then snaps it to startPos so it does not path back from the old
    /// position.
    /// </summary>
    public void BasicResetData () {
        faceDir = 1;
        // Value 2 is the state UpdateAnim_01 pairs with flySpeed.
        fairyAnim.SetInteger ("Animation", 2);
        navAgent.enabled = false;
        transform.position = startPos;
        SetDestination (startPos);
        navAgent.Warp(startPos);
        canPlay = false;
        canMove = false;
        isFixingFly = false;
        isUsingMagic = false;
        isOnGround = false;
        isInControl = true;
        isMovingToNext = false;
        runTimer = 0;
        touchTimer = 0;
        touchStatus = 0;
    }


    /// <summary>
    /// moveTarget is kept for UpdateAnim_01's facing check and for subclass fix-up moves; z is
    /// dropped because the agent takes a Vector2.
    /// </summary>
    public void SetDestination (Vector3 _pos) {
        moveTarget = _pos;
        ActiveAndInvokeNavAgent ();
        navAgent.Stop ();
        navAgent.SetDestination (new Vector2 (moveTarget.x, moveTarget.y));
        navAgent.Resume ();
    }

    /// <summary>
    /// Resume is called whether or not the agent had to be enabled.
    /// </summary>
    public void ActiveAndInvokeNavAgent () {
        if (!navAgent.isActiveAndEnabled) {
            navAgent.enabled = true;
        }
        navAgent.Resume ();
    }

    /// <summary>
    /// Example: borders x0 = -20, x1 = 20, y2 = -10, y3 = 10 give a range from (-15, -10) to (15,
    /// 5); the bottom edge is not inset.
    /// </summary>
    public void setMoveRange () {
        fairyMoveRange [0] = new Vector2 (screenBorders [0].x + 5, screenBorders [2].y);
        fairyMoveRange [1] = new Vector2 (screenBorders [1].x - 5, screenBorders [3].y - 5);
    }


    /// <summary>
    /// Each state change is guarded by a GetInteger check, so speed and the parameter are written
    /// only on a change. The one exception is the grounded out-of-control case, which sets state 1
    /// on every call. In control and grounded, nothing changes once isMovingToNext is set or
    /// runTimer passes runTime.
    /// </summary>
    protected void UpdateAnim_01 () {
        if (isInControl) {
            if (!isOnGround) {
                if (fairyAnim.GetInteger ("Animation") != 2) {
                    navAgent.speed = flySpeed;
                    fairyAnim.SetInteger ("Animation", 2);
                }

            } else {
                if (!isMovingToNext && runTimer <= runTime) {
                    if (fairyAnim.GetInteger ("Animation") != 0) {
                        navAgent.speed = walkSpeed;
                        fairyAnim.SetInteger ("Animation", 0);
                    }
                }

            }
        } else {
            if (!isOnGround) {
                if (fairyAnim.GetInteger ("Animation") != 2) {
                    navAgent.speed = flySpeed;
                    fairyAnim.SetInteger ("Animation", 2);
                }
            } else {
                if (isMovingToNext) {
                    if (fairyAnim.GetInteger ("Animation") != 2) {
                        navAgent.speed = flySpeed;
                        fairyAnim.SetInteger ("Animation", 2);
                    }
                } else {
                    navAgent.speed = walkSpeed;
                    fairyAnim.SetInteger ("Animation", 1);
                }

            }


            // Leaving control clears both timers so the next drag starts counting from zero.
            runTimer = 0;
            touchTimer = 0;
        }

        // A dead zone of 1 unit avoids flipping: target x 5 with position 3.5 turns right
        // (difference 1.5), while a difference of 0.8 leaves the facing as it is. A new rotation
        // tween is started on every call made outside the dead zone.
        if (moveTarget.x - thisTransform.position.x < -1) {
            faceDir = -1;
            modelTr.DORotate (new Vector3 (0, faceDir * 90.0f, 0), 0.5f)
                .SetId ("TurnLeft");
        } else if (moveTarget.x - thisTransform.position.x > 1) {
            faceDir = 1;
            modelTr.DORotate (new Vector3 (0, faceDir * 90.0f, 0), 0.5f)
                .SetId ("TurnRight");
        }

    }

    /// <summary>
    /// FairyL2Movement.UpdateData_03 compares against 101 to tell that this state is already
    /// active.
    /// </summary>
    protected void UpdateAnim_02 () {
        fairyAnim.SetInteger ("Animation", 101);

    }



    /// <summary>
    /// Trigger forwarding is gated on LevelManager.canPlay, but ground detection in the collision
    /// callbacks is not.
    /// </summary>
    void OnTriggerEnter2D (Collider2D _other) {
        if (LevelManager._instance.canPlay) {
            LevelManager._instance.CheckTriggerEnter2D (_other);
        }

    }

    void OnTriggerStay2D (Collider2D _other) {
        if (LevelManager._instance.canPlay) {
            LevelManager._instance.CheckTriggerStay2D (_other);
        }
    }

    void OnTriggerExit2D (Collider2D _other) {
        if (LevelManager._instance.canPlay) {
            LevelManager._instance.CheckTriggerExit2D (_other);
        }
    }

    /// <summary>
    /// A contact normal with |x| &gt; 0.1 means a surface that is not nearly flat, for example a
    /// normal of (0.5, 0.87), and starts FixFly while the player is in control.
    /// </summary>
    void OnCollisionEnter2D (Collision2D _other) {
        if (_other.transform.name == "Land") {
            isOnGround = true;
            if (isInControl) {
                foreach (ContactPoint2D contact in _other.contacts) {
                    if (Mathf.Abs (contact.normal.x) > 0.1f) {
                        FixFly ();
                    }

                }
            }
        }

        if (LevelManager._instance.canPlay) {
            LevelManager._instance.CheckCollisionEnter2D (_other);
        }

    }
    void OnCollisionStay2D (Collision2D _other) {
        if (_other.transform.name == "Land") {
            isOnGround = true;
            if (isInControl) {
                foreach (ContactPoint2D contact in _other.contacts) {
                    if (Mathf.Abs (contact.normal.x) > 0.1f) {
                        FixFly ();
                    }

                }
            }
        }

        if (LevelManager._instance.canPlay) {
            LevelManager._instance.CheckCollisionStay2D (_other);
        }

    }

    /// <summary>
    /// Exit events that arrive while the Rigidbody2D is not simulated leave isOnGround unchanged.
    /// </summary>
    void OnCollisionExit2D (Collision2D _other) {
        if ((thisTransform.GetComponent<Rigidbody2D> ().simulated) && (_other.transform.name == "Land")) {
            isOnGround = false;
        }
    }
}
