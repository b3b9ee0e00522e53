/*
 * Base class for a per-level controller, reached through a static instance set in Awake.
 * InitScripts derives the level number from the scene being loaded and starts the fairy and goblin
 * controllers that level uses. UpdateData is the per-frame entry point, and it calls empty virtual
 * hooks that subclasses override with level behaviour. TapScreen turns a click or touch into a
 * point on the z = 0 plane, probes it with a 2D raycast, and sends hits tagged "UI" to
 * ClickOnButton. BasicResetData restores the shared flags, the camera field of view and the hidden
 * buttons.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake with no duplicate check, so the LevelManager that woke most recently wins.
	/// SoundsManager reads curLevel through this field.
	/// </summary>
	public static LevelManager _instance;

	[HideInInspector]
	public Transform[] buttonTr;

	public bool canPlay;
	public bool hasCameraBorder;

	public int curLevel;
	public int curScreen;

	public Transform touchTr;
	public Vector3 prioTouchPos;
	public Vector3 touchPos;
	/// <summary>
	/// hit and realPos are rewritten by TapScreen on every frame the pointer is down, and
	/// subclasses can read the latest values.
	/// </summary>
	public RaycastHit2D hit;
	public Vector3 realPos;

	private Plane plane;
	private float rayout;

	public bool canCameraFollow;
	public float cameraY;

	/// <summary>
	/// The hooks are empty, so a subclass overrides only the ones it needs.
	/// </summary>
	public virtual void InitData(){}
	public virtual void ResetData(){}
	public virtual void UpdateData_01(){}
	public virtual void UpdateData_02(){}
	public virtual void UpdateData_03(){}
	public virtual void ClickOnButton(Transform _tr){}
	public virtual void ClickOnItem(Transform _tr){}

	public virtual void CheckTriggerEnter2D(Collider2D _other){}
	public virtual void CheckTriggerStay2D(Collider2D _other){}
	public virtual void CheckTriggerExit2D(Collider2D _other){}

	public virtual void CheckCollisionEnter2D(Collision2D _other){}
	public virtual void CheckCollisionStay2D(Collision2D _other){}
	public virtual void CheckCollisionExit2D(Collision2D _other){}
	
	void Awake () 
	{
		_instance = this;
	}
	
	public void InitScripts()
	{
		// Level is the scene index minus two. For example, scene 3 gives level 1 and scene 7 gives
		// level 5. Scene 2 gives 0, which skips the switch below.
		curLevel = GameSceneManager._instance.loadingSceneID - 2;

		GameSceneManager._instance.pointEffectTr.GetComponent<ParticleSystem>().Stop();

		GameSceneManager._instance.ActiveBlackMask();
		GameSceneManager._instance.FadeOutBlackMask();
		
		// Levels 1, 4, 5 and 7 start both controllers, level 2 starts only the fairy one, and
		// level 3 starts only the goblin one. Level 6 and any other positive value fall to the log
		// message.
		if(curLevel > 0)
		{
			switch(curLevel)
			{
				case 1:
					FairyManager._instance.InitScripts();
					GoblinManager._instance.InitScripts();
				break;
				case 2:
					FairyManager._instance.InitScripts();
				break;
				case 3:
					GoblinManager._instance.InitScripts();
				break;
				case 4:
					FairyManager._instance.InitScripts();
					GoblinManager._instance.InitScripts();
				break;
				case 5:
					FairyManager._instance.InitScripts();
					GoblinManager._instance.InitScripts();
				break;
				case 7:
					FairyManager._instance.InitScripts();
					GoblinManager._instance.InitScripts();
				break;
				default:
					Debug.Log("Unexpected curLevel " + curLevel);
				break;
			}
		}
	}

	public void UpdateData()
	{
		// The third hook runs every frame whatever canPlay is, then exactly one of the play or
		// non-play hooks follows.
		UpdateData_03();

		if(canPlay)
		{
			UpdateData_01();
		}
		else
		{
			UpdateData_02();
		}
	}

	public void BasicResetData()
	{
		canPlay = false;
		hasCameraBorder = true;
		canCameraFollow = true;

		GameSceneManager._instance.mainCameraTr.GetComponent<Camera>().fieldOfView = 60f;

		for(int x = 0 ; x < buttonTr.Length ; x++)
		{
			buttonTr[x].gameObject.SetActive(false);
			// Each button is left both inactive and fully transparent, with white colour and alpha
			// 0.
			buttonTr[x].GetComponent<SpriteRenderer>().material.color = new Color(1f, 1f, 1f, 0f);
		}

		curScreen = 0;
	}
	
	public void BasicUpdateData_03(Camera _active)
	{
		TapScreen(_active);
	}

	/// <summary>
	/// The AudioListener is switched off here, but ActiveCamera does not switch it back on.
	/// </summary>
	protected void InactiveCamera(Transform _tr){
		_tr.gameObject.SetActive(false);
		_tr.GetComponent<AudioListener>().enabled = false;
	}

	protected void ActiveCamera(Transform _tr){
		_tr.gameObject.SetActive(true);
	}

	public void TapScreen(Camera _active)
	{
		// && binds tighter than ||, so this is a mouse press or a single touch in its Began phase.
		// Either way, the press position is read from Input.mousePosition.
		if(Input.GetMouseButtonDown(0) || Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			prioTouchPos = Input.mousePosition;

			// The plane passes through the origin facing along z. Raycast gives the distance along
			// the camera ray, and GetPoint turns that distance into the world point.
			plane = new Plane(Vector3.forward, Vector3.zero);
			plane.Raycast(_active.ScreenPointToRay(prioTouchPos), out rayout);
			realPos = _active.ScreenPointToRay(prioTouchPos).GetPoint(rayout);

			// A zero direction makes this a point query that returns the collider under realPos,
			// if any.
			hit = Physics2D.Raycast(realPos, Vector2.zero);

			if(hit.collider != null)
			{
				Debug.Log(hit.collider.name);
				if(hit.collider.transform.tag == "UI")
				{
					ClickOnButton(hit.collider.transform);
				}
				else
				{
					// A non-UI hit always moves the point effect to the tap. The effect is started
					// only if it is stopped and play is allowed.
					if(GameSceneManager._instance.pointEffectTr.GetComponent<ParticleSystem>().isStopped)
					{
						if(canPlay)
						{
							GameSceneManager._instance.pointEffectTr.GetComponent<ParticleSystem>().Play();
						}
					}
					GameSceneManager._instance.pointEffectTr.position = realPos;
				}
			}
			else
			{
				// On empty space the effect is moved only when it is restarted, so an effect that
				// is already playing stays where it was.
				if(GameSceneManager._instance.pointEffectTr.GetComponent<ParticleSystem>().isStopped && canPlay)
				{
					GameSceneManager._instance.pointEffectTr.GetComponent<ParticleSystem>().Play();
					GameSceneManager._instance.pointEffectTr.position = realPos;
				}
			}
		}

		// Runs while the pointer is held. A touch updates touchPos only in its Moved phase;
		// otherwise the previous touchPos is reprojected.
		if(Input.GetMouseButton(0) || Input.touchCount == 1)
		{
			if(Input.GetMouseButton(0))
			{
				touchPos = Input.mousePosition;
			}
			else if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				touchPos = Input.GetTouch(0).position;
			}
			
			plane = new Plane(Vector3.forward, Vector3.zero);
			plane.Raycast(_active.ScreenPointToRay(touchPos), out rayout);
			realPos = _active.ScreenPointToRay(touchPos).GetPoint(rayout);

			hit = Physics2D.Raycast(realPos, Vector2.zero);
		}
	}
}
