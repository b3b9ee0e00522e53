/*
 * Plays an intro sequence: it sets up the camera, fades in the background and titles on delayed
 * DOTween tweens, then fades a UI text in and out. Completion callbacks chain InitData to FadeText
 * to LoadLevel, which finally requests scene ID 2 through the shared managers.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class HelloScreen : LevelManager {

	public GameObject UItext;
        
	public override void InitData(){
		Camera.main.GetComponent<Camera>().backgroundColor = new Color32(0,0,0,255);
		Camera.main.GetComponent<Camera>().fieldOfView = 60f;
		Camera.main.transform.position = new Vector3(0f,0f,-30f);

		GameSceneManager._instance.BGTr.Find("BG").GetComponent<SpriteRenderer>().DOFade(1f,3f).SetDelay(2f);
		GameSceneManager._instance.BGTr.Find("Title_0").GetComponent<SpriteRenderer>().DOFade(1f,5f).SetDelay(4);
		GameSceneManager._instance.BGTr.Find("Title_1").GetComponent<SpriteRenderer>().DOFade(1f,5f).SetDelay(4);
		// The titles finish at 9 seconds (4 delay + 5 fade), so this text fades in over 10 to 10.5
		// seconds.
		transform.Find("UI").Find("Text").GetComponent<Text>().DOFade(1f,0.5f).SetDelay(10).OnComplete(()=>FadeText());
		
	}

	void FadeText(){
		transform.Find("UI").Find("Text").GetComponent<Text>().DOFade(0f,0.5f).OnComplete(()=>LoadLevel());
	}

	void LoadLevel(){
		// This copies the current loading ID before it is overwritten; otherwise the scene to
		// remove would be lost.
		GameSceneManager._instance.removingSceneID = GameSceneManager._instance.loadingSceneID;
	    GameSceneManager._instance.loadingSceneID = 2;
		GameManager._instance.curProcess = GameManager.GAMEProcess.loadinglevel;
	}
}
