/*
 * Eases one or two camera transforms toward follow points taken from FairyManager._instance and
 * GoblinManager._instance. Entries 0 and 1 of cameraMoveRange bound the fairy camera and entries 2
 * and 3 the goblin camera, and SetMoveRange fills them from each manager's screenBorders. InitData
 * must run first because it allocates the range array and sets offsetY and smoothTime. A ResetData
 * method then fills ranges and targets, and the matching UpdateData method is called repeatedly to
 * recompute the targets and move the transforms. Every target has z = -30.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour {
    public static CameraMovement _instance;

    /// <summary>
    /// Vertical lift of the camera above the followed character; InitData sets it to 5.
    /// </summary>
    public float offsetY;
    private Vector3 targetPos;
    private Vector3 subTargetPos;
    /// <summary>
    /// Used as the Lerp fraction, so each update covers 10% of the remaining gap: 10 units becomes
    /// 9 after one call and about 3.49 after ten. The speed therefore depends on how often the
    /// update runs.
    /// </summary>
    private float smoothTime;

    private Vector2[] cameraMoveRange;



    void Awake () {
        _instance = this;
    }

    public void InitData () {
        offsetY = 5;
        cameraMoveRange = new Vector2[4];
        smoothTime = 0.1f;
    }

    /// <summary>
    /// Snaps straight to the raised position with no range clamp, unlike the eased updates.
    /// </summary>
    public void InitPos (Transform _tr, Vector3 _pos) {
        _tr.position = new Vector3 (_pos.x, _pos.y + offsetY, -30);
    }

    /// <summary>
    /// Only y is clamped here; x follows the fairy exactly.
    /// </summary>
    public void ResetData_01 (Transform _tr) {
        SetMoveRange (0);
        targetPos = new Vector3 (FairyManager._instance.thisTransform.position.x, Mathf.Clamp (FairyManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [0].y, cameraMoveRange [1].y), -30);
    }
    public void ResetData_02 (Transform _tr) {
        SetMoveRange (1);
        subTargetPos = new Vector3 (GoblinManager._instance.thisTransform.position.x, Mathf.Clamp (GoblinManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [2].y, cameraMoveRange [3].y), -30);
    }
    public void ResetData_03 (Transform _tr1, Transform _tr2) {
        SetMoveRange (0);
        SetMoveRange (1);
        targetPos = new Vector3 (FairyManager._instance.thisTransform.position.x, Mathf.Clamp (FairyManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [0].y, cameraMoveRange [1].y), -30);
        subTargetPos = new Vector3 (GoblinManager._instance.thisTransform.position.x, Mathf.Clamp (GoblinManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [2].y, cameraMoveRange [3].y), -30);
    }
    /// <summary>
    /// Any transform other than the fairy's updates the goblin target.
    /// </summary>
    public void ResetData_04 (Transform _tr, Transform _chara) {
        SetMoveRange (0);
        SetMoveRange (1);

        if (_chara == FairyManager._instance.thisTransform)
            targetPos = new Vector3 (FairyManager._instance.thisTransform.position.x, Mathf.Clamp (FairyManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [0].y, cameraMoveRange [1].y), -30);
        else
            subTargetPos = new Vector3 (GoblinManager._instance.thisTransform.position.x, Mathf.Clamp (GoblinManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [2].y, cameraMoveRange [3].y), -30);
    }


    /// <summary>
    /// With _hasborder both axes are clamped through GetPos; without it only y is clamped.
    /// </summary>
    public void UpdateData_01 (bool _hasborder, Transform _tr) {
        if (_hasborder)
            targetPos = GetPos (FairyManager._instance.thisTransform);
        else
            targetPos = new Vector3 (FairyManager._instance.thisTransform.position.x, Mathf.Clamp (FairyManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [0].y, cameraMoveRange [1].y), -30);
        // The target is recomputed before easing, so the camera chases a point that moves with the
        // character.
        _tr.position = Vector3.Lerp (_tr.position, targetPos, smoothTime);
    }
    public void UpdateData_02 (bool _hasborder, Transform _tr) {
        if (_hasborder)
            subTargetPos = GetSubPos (GoblinManager._instance.thisTransform);
        else
            subTargetPos = new Vector3 (GoblinManager._instance.thisTransform.position.x, Mathf.Clamp (GoblinManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [2].y, cameraMoveRange [3].y), -30);
        _tr.position = Vector3.Lerp (_tr.position, subTargetPos, smoothTime);
    }
    /// <summary>
    /// Fairy and goblin cameras are handled in one call, each clamped to its own half of
    /// cameraMoveRange.
    /// </summary>
    public void UpdateData_03 (Transform _tr1, Transform _tr2, bool _hasborder) {
        if (_hasborder) {
            targetPos = GetPos (FairyManager._instance.thisTransform);
            subTargetPos = GetSubPos (GoblinManager._instance.thisTransform);
        } else {
            targetPos = new Vector3 (FairyManager._instance.thisTransform.position.x, Mathf.Clamp (FairyManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [0].y, cameraMoveRange [1].y), -30);
            subTargetPos = new Vector3 (GoblinManager._instance.thisTransform.position.x, Mathf.Clamp (GoblinManager._instance.thisTransform.position.y + offsetY, cameraMoveRange [2].y, cameraMoveRange [3].y), -30);
        }
        _tr1.position = Vector3.Lerp (_tr1.position, targetPos, smoothTime);
        _tr2.position = Vector3.Lerp (_tr2.position, subTargetPos, smoothTime);
    }

    /// <summary>
    /// Example: range (-10, -3) to (10, 5) with the fairy at (14, -9) gives x = 10 and y = -9 + 5 =
    /// -4, clamped to -3, so the result is (10, -3, -30).
    /// </summary>
    public Vector3 GetPos (Transform _tr) {
        Vector3 tars = new Vector3 (Mathf.Clamp (_tr.position.x, cameraMoveRange [0].x, cameraMoveRange [1].x), Mathf.Clamp (_tr.position.y + offsetY, cameraMoveRange [0].y, cameraMoveRange [1].y), -30);
        return tars;
    }
    /// <summary>
    /// Same as GetPos but uses the goblin bounds at entries 2 and 3.
    /// </summary>
    public Vector3 GetSubPos (Transform _tr) {
        Vector3 tars = new Vector3 (Mathf.Clamp (_tr.position.x, cameraMoveRange [2].x, cameraMoveRange [3].x), Mathf.Clamp (_tr.position.y + offsetY, cameraMoveRange [2].y, cameraMoveRange [3].y), -30);
        return tars;
    }

    /// <summary>
    /// Insets the borders by 10 on each side, 7 at the bottom and 5 at the top; for example, x from
    /// -30 to 30 and y from -10 to 20 give (-20, -3) to (20, 15). Any _type other than 0 or 1
    /// changes nothing.
    /// </summary>
    public void SetMoveRange (int _type) {
        if (_type == 0) {
            cameraMoveRange [0] = new Vector2 (FairyManager._instance.screenBorders [0].x + 10.0f, FairyManager._instance.screenBorders [2].y + 7.0f);
            cameraMoveRange [1] = new Vector2 (FairyManager._instance.screenBorders [1].x - 10.0f, FairyManager._instance.screenBorders [3].y - 5.0f);
        } else if (_type == 1) {
            cameraMoveRange [2] = new Vector2 (GoblinManager._instance.screenBorders [0].x + 10.0f, GoblinManager._instance.screenBorders [2].y + 7.0f);
            cameraMoveRange [3] = new Vector2 (GoblinManager._instance.screenBorders [1].x - 10.0f, GoblinManager._instance.screenBorders [3].y - 5.0f);
        }
    }
}
