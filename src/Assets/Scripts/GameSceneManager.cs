/*
 * Runs scene changes and the shared overlay UI for a Unity game, and hands control back and forth
 * with GameManager's process states and LevelManager. OpenANewScreen marks the current scene for
 * removal and sets the process to loadinglevel. InitAScene then starts the LoadAScene coroutine,
 * which unloads the old scene behind a black mask and loading screen and loads the new one
 * additively. ResetAScene advances the process only once that coroutine has set
 * finishInitializing. Scene 1 and scene 2 are treated as the entry and level-select screens, and
 * any higher ID as a playable level. The same component drives the corner menu and an option
 * window with three panels, which pauses time and so relies on tweens that ignore timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class GameSceneManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; every other script in this document reaches the manager through it, so a
    /// second instance would replace the first.
    /// </summary>
    public static GameSceneManager _instance = null;
    
    /// <summary>
    /// Build index of the scene being loaded, which is also the current scene once loading ends;
    /// removingSceneID of 0 means there is nothing to unload.
    /// </summary>
    public int loadingSceneID = 0;
    public int removingSceneID = 0;
    /// <summary>
    /// InitData sets this to an empty array of four; GetSceneRoots replaces it with the root
    /// objects of the second entry in SceneManager's loaded-scene list.
    /// </summary>
    public GameObject[] sceneRoots;
    public Transform maskTr; //黑色蒙版

    public Transform dirLightTr;
    public Transform mainCameraTr; //用来缩放设置界面用
    public Transform uiCamera;
    public Transform pointEffectTr;
    /// <summary>
    /// Set true by the menu, the option window and scene changes; only InitData sets it back to
    /// false.
    /// </summary>
    public bool hitOnUI = false;
    /// <summary>
    /// False while LoadAScene runs and true once it has started the UI tweens; ResetAScene does
    /// nothing while it is false.
    /// </summary>
    public bool finishInitializing = false; //判断场景是否都已经建好

    public Transform optionTr;//设置界面
    public bool menuShows = false;
    
    /// <summary>
    /// InitData sets this to 5; LevelClear unlocks nothing beyond it.
    /// </summary>
    public int maxLevel; //最大关卡数
    /// <summary>
    /// Both colors are read from the Menu button in InitData, so LoadAScene and ShowMenu can
    /// restore its look after recoloring it.
    /// </summary>
    public Color defaulHighlightColor;
    public Color defaultNormalColor;


    public Transform BGTr; //关卡背景

    /// <summary>
    /// The option-window tab button that is currently disabled; each Show method and
    /// CloseOptionWindow re-enable it before replacing it, and it stays null until OpenOptionWindow
    /// sets it.
    /// </summary>
    private Button preButton = null;//记录最新一个被点击的按钮
    public void Awake()
    {
        _instance = this;
    }
    /// <summary>
    /// Finds the children this class works with by name, so it must run before any other method
    /// here. Starting with loading ID 1 and removing ID 0 makes the first LoadAScene load scene 1
    /// without unloading anything.
    /// </summary>
    public void InitData()
    {
        sceneRoots = new GameObject[4];
        loadingSceneID = 1;
        removingSceneID = 0;
        //让场景不要马上建好，等到接收到的消息正确之后再建好场景
        finishInitializing = false;

        
        optionTr = this.transform.Find("OptionWindow");
        dirLightTr = this.transform.Find("Directional Light");
        mainCameraTr = Camera.main.transform;
        uiCamera = this.transform.Find("UICamera");
        // The mask is a child of UICamera and is shown at once, so the first screen opens fully
        // covered.
        maskTr= uiCamera.Find("Mask");
        maskTr.gameObject.SetActive(true);
        pointEffectTr = this.transform.Find("PointEffect");

        // Makes UICamera render the UI canvas.
        this.transform.Find("UI").GetComponent<Canvas>().worldCamera = this.transform.Find("UICamera").GetComponent<Camera>();
        menuShows = false;
        maxLevel = 5;
        defaulHighlightColor = this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors.highlightedColor;
        defaultNormalColor = this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors.normalColor;

        //背景情形
        BGTr = this.transform.Find("BG");
        // Places the background and scales it up to 4x over one second.
        BGTr.Find("BG").position = new Vector3(-55, 45, 0);
        BGTr.Find("BG").DOScale(new Vector3(4f, 4f, 1), 1f);

        hitOnUI = false;
    }
    /// <summary>
    /// StartCoroutine runs LoadAScene only up to its first yield, so finishInitializing is still
    /// false when the process switches to resetlevel here.
    /// </summary>
    public void InitAScene()
    {
        StartCoroutine(LoadAScene());
        GameManager._instance.curProcess = GameManager.GAMEProcess.resetlevel;//每次加载完场景，都必须重置场景内容
    }
    /// <summary>
    /// Picks the next process by loadingSceneID. For example, after OpenANewScreen(4) has finished
    /// loading, the level data is reset and the process becomes play.
    /// </summary>
    public void ResetAScene()
    {
        if (finishInitializing)
        {
            Debug.Log("Start Setting Scene " + loadingSceneID);
            if (loadingSceneID == 1)
            {
                GameManager._instance.curProcess = GameManager.GAMEProcess.entergame;
            }
            else if (loadingSceneID == 2)
            {
                GameManager._instance.curProcess = GameManager.GAMEProcess.selectlevel;
            }
            else
            {
                LevelManager._instance.ResetData();
                GameManager._instance.curProcess = GameManager.GAMEProcess.play;//加载游戏场景完成之后进入游戏进行状态
            }
        }
    }
    public void UpdateAScene()
    {
        LevelManager._instance.UpdateData();
    }
    /// <summary>
    /// Order of steps: unload the old scene behind the mask, load the new scene additively, wait,
    /// initialize LevelManager, and then reset the corner menu for the new screen.
    /// </summary>
    public IEnumerator LoadAScene()
    {
        finishInitializing = false;
        if (removingSceneID != 0)
        {
            yield return null;
            ActiveBlackMask();
            // The unload is not awaited; the coroutine moves on after one more frame.
            SceneManager.UnloadSceneAsync(removingSceneID);
            maskTr = uiCamera.Find("Mask");
            mainCameraTr.gameObject.SetActive(true);
            yield return null;
        }
        
        // Leaving scene 2 hides the background and leaving a level shows it. After the first load
        // or when leaving scene 1, it keeps its current state.
        if (removingSceneID == 2)
        {
            this.transform.Find("BG").gameObject.SetActive(false);
        }
        else if (removingSceneID > 2)
        {
            this.transform.Find("BG").gameObject.SetActive(true);
        }
        Debug.Log("Start Loading Scene " + loadingSceneID);
        // LoadScene finishes on the next frame, not at once, so LevelManager is initialized only
        // after the 0.5 s wait. That wait uses scaled time, which OpenANewScreen has reset to 1.
        SceneManager.LoadScene(loadingSceneID, LoadSceneMode.Additive);
        yield return new WaitForSeconds(0.5f);
        LevelManager._instance.InitScripts();
        LevelManager._instance.InitData();
        menuShows = false;
        ColorBlock block = this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors;
        block.normalColor = defaultNormalColor;
        block.highlightedColor = defaulHighlightColor;
        this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors = block;

        // Each button image fades out over 0.2 s and is then deactivated, while its label fades
        // out over 0.1 s; the Menu button below is handled the same way on scenes 1 and 2.
        this.transform.Find("UI").Find("Exit").GetComponent<Image>().DOFade(0,0.2f).OnComplete(() =>
        {
            InactiveButton(this.transform.Find("UI").Find("Exit"));
        });
        this.transform.Find("UI").Find("Exit").Find("Text").GetComponent<Text>().DOFade(0, 0.1f);
        this.transform.Find("UI").Find("Back").GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
        {
            InactiveButton(this.transform.Find("UI").Find("Back"));
        });
        this.transform.Find("UI").Find("Back").Find("Text").GetComponent<Text>().DOFade(0, 0.1f);
        this.transform.Find("UI").Find("Setting").GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
        {
            InactiveButton(this.transform.Find("UI").Find("Setting"));
        });
        this.transform.Find("UI").Find("Setting").Find("Text").GetComponent<Text>().DOFade(0, 0.1f);

        if (loadingSceneID == 1)
        {
            this.transform.Find("UI").Find("Menu").GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
            {
                InactiveButton(this.transform.Find("UI").Find("Menu"));
            });
            this.transform.Find("UI").Find("Menu").Find("Text").GetComponent<Text>().DOFade(0, 0.1f);
        }
        else if (loadingSceneID == 2)
        {
            this.transform.Find("UI").Find("Menu").GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
            {
                InactiveButton(this.transform.Find("UI").Find("Menu"));
            });
            this.transform.Find("UI").Find("Menu").Find("Text").GetComponent<Text>().DOFade(0, 0.1f);
        }
        else if (loadingSceneID > 2)
        {
            // On levels the Menu button fades back in over one second after a one-second delay;
            // LevelClear sets canStop back to false.
            SoundsManager._instance.canStop = true;
            this.transform.Find("UI").Find("Menu").gameObject.SetActive(true);
            this.transform.Find("UI").Find("Menu").GetComponent<Image>().DOFade(1f, 1f).SetDelay(1f);
            this.transform.Find("UI").Find("Menu").Find("Text").GetComponent<Text>().DOFade(1f, 1f).SetDelay(1f);
        }

        // Set as soon as the tweens have started, not when they finish.
        finishInitializing = true;
    }
    /// <summary>
    /// Unloads the marked scene directly, with none of the mask or loading screen that LoadAScene
    /// shows.
    /// </summary>
    public void RemoveAScene()
    {
        SceneManager.UnloadSceneAsync(removingSceneID);
    }
    public void GetSceneRoots()
    {
        Scene root = SceneManager.GetSceneAt(1);
        sceneRoots = root.GetRootGameObjects();
    }
    //当场景播放完之后做的事情
    public void LevelClear()
    {
        SoundsManager._instance.canStop = false;
        // Unlocks the next level only if it is new and within maxLevel. Example: curLevel 3 with
        // unlockedLevel 3 gives 4, which is saved as "4". Replaying level 2 with 4 unlocked
        // changes nothing, and clearing level 5 unlocks nothing.
        if (LevelManager._instance.curLevel < maxLevel && LevelManager._instance.curLevel + 1 > GameManager._instance.unlockedLevel)
        {
            GameManager._instance.unlockedLevel = LevelManager._instance.curLevel + 1;
            GameManager._instance.UpdateGameData("GameProgress", GameManager._instance.unlockedLevel.ToString());
        }
        maskTr.gameObject.SetActive(true);
        // After a 10 s delay the mask fades to opaque over one second, and then the game returns
        // to level select.
        maskTr.GetComponent<SpriteRenderer>().material.DOFade(1, 1f).SetDelay(10).OnComplete(BackToSelectLevel);
    }
    //回到选关画面
    void BackToSelectLevel()
    {
        if (SoundsManager._instance.narratorVoiceClips[1] != null)
        {
            SoundsManager._instance.PlaySound(SoundsManager._instance.narratorVoice, SoundsManager._instance.narratorVoiceClips[1]);
        }
        // This only marks scene 2 for loading; the actual loading starts through InitAScene.
        OpenANewScreen(2);
    }
    //将背景变为黑色蒙版并且显示loading页
    public void ActiveBlackMask()
    {
        if (removingSceneID == 1)
        {
            //在场景1中进来的时候让背景保持不变
            maskTr.gameObject.SetActive(false);
            this.transform.Find("Loading").gameObject.SetActive(false);
        }
        else if(removingSceneID > 1)
        {
            maskTr.gameObject.SetActive(true);
            maskTr.GetComponent<SpriteRenderer>().material.DOFade(1, 0.5f);
            this.transform.Find("Loading").gameObject.SetActive(true);
            this.transform.Find("Loading").Find("Effect").GetComponent<ParticleSystem>().Play();
            this.transform.Find("Loading").Find("Text").GetComponent<Text>().DOFade(0.3f, 1).SetLoops(10, LoopType.Yoyo).SetDelay(0.5f).OnComplete(InactiveLoadingEffect);
            // The thank-you text appears only when leaving scene 7.
            if(removingSceneID == 7)
            {
                this.transform.Find("Loading").Find("ThankYou").GetComponent<Text>().DOFade(0.5f, 0.5f);
                this.transform.Find("Loading").Find("ThankYou").gameObject.SetActive(true);
            }
            else
            {
                this.transform.Find("Loading").Find("ThankYou").gameObject.SetActive(false);
            }

            
        } 
    }
    //让背景从全黑变全透明
    public void FadeOutBlackMask()
    {
        if (removingSceneID > 1)
        {
            maskTr.GetComponent<SpriteRenderer>().material.DOFade(0, 2f).SetDelay(10).OnComplete(InactiveMask);
        }
        else
        {
            maskTr.GetComponent<SpriteRenderer>().material.DOFade(0, 2f).SetDelay(2).OnComplete(InactiveMask);
        }
    }
    /// <summary>
    /// Runs as the end callback of the loading-text pulse. It stops the particles and fades both
    /// texts out.
    /// </summary>
    public void InactiveLoadingEffect()
    {
        if (removingSceneID > 1)
        {
            this.transform.Find("Loading").Find("Effect").GetComponent<ParticleSystem>().Stop();
            this.transform.Find("Loading").Find("Text").GetComponent<Text>().DOFade(0, 0.2f);
            this.transform.Find("Loading").Find("ThankYou").GetComponent<Text>().DOFade(0, 0.2f);
        }
    }
    public void InactiveMask()
    {
        maskTr.gameObject.SetActive(false);
        // Play resumes only when the mask is gone.
        LevelManager._instance.canPlay = true;
    }
    public void InactiveButton(Transform _tr)
    {
        _tr.gameObject.SetActive(false);
    }
    /// <summary>
    /// Pauses the game with timeScale 0, so every tween here uses SetUpdate(true) to run on
    /// unscaled time; without it they would never move. The camera's Y is saved in
    /// LevelManager.cameraY so CloseOptionWindow can return it. The camera rises to Y 25 and the
    /// window slides to Y 0.
    /// </summary>
    public void OpenOptionWindow()
    {
        Debug.Log("Click Option");
        Time.timeScale = 0;
        LevelManager._instance.canPlay = false;
        LevelManager._instance.canCameraFollow = false;
        LevelManager._instance.hasCameraBorder = false;
        LevelManager._instance.cameraY = _instance.mainCameraTr.position.y;
        mainCameraTr.DOMoveY(25, 1f).SetDelay(0.2f).SetUpdate(true);
        optionTr.DOMoveY(0, 1.5f).SetDelay(0.2f).SetUpdate(true).OnComplete(SoundsManager._instance.OpenSettingWindowSFX);
        // Records whether the story voice was playing, so closing the window resumes it only in
        // that case.
        if (SoundsManager._instance.storyVoice.isPlaying)
        {
            SoundsManager._instance.isPlayingStoryVoice = true;
            SoundsManager._instance.storyVoice.Pause();
        }
        else
        {
            SoundsManager._instance.isPlayingStoryVoice = false;
        }
        

        // EventSystem.current is itself an EventSystem, so this selects the Setting tab in it.
        EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject(optionTr.Find("Setting").gameObject);

        hitOnUI = true;
        // The Setting button is made interactable and stored, so the guard in ShowSetting passes
        // and Setting becomes the active tab.
        preButton = optionTr.Find("Setting").GetComponent<Button>();
        preButton.interactable = true;
        ShowSetting();
    }
    /// <summary>
    /// Only works while Back is interactable. Back becomes the disabled preButton, so further
    /// clicks during the 1.5 s slide-out do nothing, and BackToGameSceen re-enables it at the end.
    /// </summary>
    public void CloseOptionWindow()
    {
        Button _button = optionTr.Find("Back").GetComponent<Button>();
        if (_button.interactable)
        {
            _instance.mainCameraTr.DOMoveY(LevelManager._instance.cameraY, 1f).SetDelay(0.2f).SetUpdate(true);
            _instance.optionTr.DOMoveY(200, 1.5f).SetDelay(0.2f).SetUpdate(true).OnComplete(BackToGameSceen);
            if (SoundsManager._instance.isPlayingStoryVoice)
            {
                SoundsManager._instance.storyVoice.Play();
            }

            preButton.interactable = true;
            preButton = _button;
            preButton.interactable = false;
        }
    }

    /// <summary>
    /// The three Show methods share one pattern. Clicking the active tab does nothing because its
    /// button is disabled. If the target panel is not fully visible, pending fades on all three
    /// panels are killed, the target fades in over 0.2 s after a 0.1 s delay, and the others fade
    /// out and are deactivated.
    /// </summary>
    public void ShowSetting()
    {
        Button _button = optionTr.Find("Setting").GetComponent<Button>();
        if (_button.interactable)
        {
            Transform settingTr = optionTr.Find("BGBox").Find("Mask").Find("Setting");
            Transform policyTr = optionTr.Find("BGBox").Find("Mask").Find("Policy");
            Transform agreementTr = optionTr.Find("BGBox").Find("Mask").Find("Agreement");
            Transform sliderTr = optionTr.Find("BGBox").Find("Slider");
            //如果是从Policy界面或者Agreement界面进来的
            if (settingTr.GetComponent<CanvasGroup>().alpha < 1)
            {
                DOTween.Kill(settingTr.GetComponent<CanvasGroup>());
                DOTween.Kill(policyTr.GetComponent<CanvasGroup>());
                DOTween.Kill(agreementTr.GetComponent<CanvasGroup>());
                settingTr.gameObject.SetActive(true);
                settingTr.GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetDelay(0.1f).SetUpdate(true);
                // Syncs the volume slider with the stored volume each time the settings panel
                // comes back.
                settingTr.Find("Volume").GetComponent<Slider>().value = GameManager._instance.soundsVolume;
                policyTr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => { DisableGO(policyTr.gameObject); });
                agreementTr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => { DisableGO(agreementTr.gameObject); });
            }
            // A zero range leaves the shared slider with nothing to scroll on the settings panel.
            sliderTr.GetComponent<Slider>().maxValue = 0;
            sliderTr.GetComponent<Slider>().value = 0;

            preButton.interactable = true;
            preButton = _button;
            preButton.interactable = false;
        }
            
    }
    public void ShowPolicy()
    {
        Button _button = optionTr.Find("Policy").GetComponent<Button>();
        if (_button.interactable)
        {
            Transform settingTr = optionTr.Find("BGBox").Find("Mask").Find("Setting");
            Transform policyTr = optionTr.Find("BGBox").Find("Mask").Find("Policy");
            Transform agreementTr = optionTr.Find("BGBox").Find("Mask").Find("Agreement");
            Transform sliderTr = optionTr.Find("BGBox").Find("Slider");
            //如果是从Policy界面或者Agreement界面进来的
            if (policyTr.GetComponent<CanvasGroup>().alpha < 1)
            {
                DOTween.Kill(policyTr.GetComponent<CanvasGroup>());
                DOTween.Kill(settingTr.GetComponent<CanvasGroup>());
                DOTween.Kill(agreementTr.GetComponent<CanvasGroup>());
                policyTr.gameObject.SetActive(true);
                policyTr.GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetDelay(0.1f).SetUpdate(true);
                settingTr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => { DisableGO(settingTr.gameObject); });
                agreementTr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => { DisableGO(agreementTr.gameObject); });
            }
            // Puts the text back at local Y 0 and the slider at 0, so they match when the panel
            // opens. The range set below is the largest Y offset MoveSlider can give the text.
            policyTr.Find("Text").GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
            sliderTr.GetComponent<Slider>().maxValue = 47000;
            sliderTr.GetComponent<Slider>().value = 0;

            preButton.interactable = true;
            preButton = _button;
            preButton.interactable = false;
        }
    }
    public void ShowAgreement()
    {
        Button _button = optionTr.Find("Agreement").GetComponent<Button>();
        if (_button.interactable)
        {
            Transform settingTr = optionTr.Find("BGBox").Find("Mask").Find("Setting");
            Transform policyTr = optionTr.Find("BGBox").Find("Mask").Find("Policy");
            Transform agreementTr = optionTr.Find("BGBox").Find("Mask").Find("Agreement");
            Transform sliderTr = optionTr.Find("BGBox").Find("Slider");
            //如果是从Policy界面或者Agreement界面进来的
            if (agreementTr.GetComponent<CanvasGroup>().alpha < 1)
            {
                DOTween.Kill(agreementTr.GetComponent<CanvasGroup>());
                DOTween.Kill(settingTr.GetComponent<CanvasGroup>());
                DOTween.Kill(policyTr.GetComponent<CanvasGroup>());
                agreementTr.gameObject.SetActive(true);
                agreementTr.GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetDelay(0.1f).SetUpdate(true);
                settingTr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => { DisableGO(settingTr.gameObject); });
                policyTr.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetUpdate(true).OnComplete(() => { DisableGO(policyTr.gameObject); });
            }
            agreementTr.Find("Text").GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
            sliderTr.GetComponent<Slider>().maxValue = 42300;
            sliderTr.GetComponent<Slider>().value = 0;

            preButton.interactable = true;
            preButton = _button;
            preButton.interactable = false;
        }
    }
    void DisableGO(GameObject _go)
    {
        _go.SetActive(false);
    }
    /// <summary>
    /// Copies the slider value to the local Y of the active panel's text. For example, a value of
    /// 1000 places the text at Y 1000. Policy is checked first; if neither text panel is active,
    /// nothing moves.
    /// </summary>
    public void MoveSlider()
    {
        Transform fullText = null;
        if (optionTr.Find("BGBox").Find("Mask").Find("Policy").gameObject.activeInHierarchy)
        {
            fullText = optionTr.Find("BGBox").Find("Mask").Find("Policy").Find("Text");
            Slider mySlider = optionTr.Find("BGBox").Find("Slider").GetComponent<Slider>();
            fullText.GetComponent<RectTransform>().localPosition = new Vector3(0, mySlider.value, 0);
        }
        else if (optionTr.Find("BGBox").Find("Mask").Find("Agreement").gameObject.activeInHierarchy)
        {
            fullText = optionTr.Find("BGBox").Find("Mask").Find("Agreement").Find("Text");
            Slider mySlider = optionTr.Find("BGBox").Find("Slider").GetComponent<Slider>();
            fullText.GetComponent<RectTransform>().localPosition = new Vector3(0, mySlider.value, 0);
        }
        else
        {
            return;
        }
        
    }
    /// <summary>
    /// The end callback of the slide-out. It restores normal time and the LevelManager flags that
    /// OpenOptionWindow turned off, and re-enables the Back button stored in preButton.
    /// </summary>
    private void BackToGameSceen()
    {
        Time.timeScale = 1;
        LevelManager._instance.canPlay = true;
        LevelManager._instance.canCameraFollow = true;
        LevelManager._instance.hasCameraBorder = true;
        SoundsManager._instance.CloseSettingWindowSFX();
        preButton.GetComponent<Button>().interactable = true;
    }
    //开始加载一个场景之前，将之前的场景卸载
    public void OpenANewScreen(int _loadingID)
    {
        DOTween.KillAll();
        Time.timeScale = 1;
        removingSceneID = loadingSceneID;
        loadingSceneID = _loadingID;
        GameManager._instance.curProcess = GameManager.GAMEProcess.loadinglevel;
        if (_loadingID == 2)
        {
            SoundsManager._instance.StopGameplaySounds();
        }
        hitOnUI = true;
    }
    //用来关闭游戏的函数
    public void CloseGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// AudioListener.volume is global, so the slider changes all audio; the value is stored as a
    /// string under "Sounds".
    /// </summary>
    public void ChangeVolume()
    {
        GameManager._instance.soundsVolume = _instance.optionTr.Find("BGBox").Find("Mask").Find("Setting").Find("Volume").GetComponent<Slider>().value;
        AudioListener.volume = GameManager._instance.soundsVolume;
        GameManager._instance.UpdateGameData("Sounds", AudioListener.volume.ToString());
    }

    /// <summary>
    /// Toggles the corner menu. Opening it gives the Menu button its highlight color in both
    /// states, so it looks pressed. Level select shows Exit and Setting, levels show Back and
    /// Setting, and scene 1 shows nothing while still marking the menu as open.
    /// </summary>
    public void ShowMenu()
    {
        hitOnUI = true;
        Transform backTr = this.transform.Find("UI").Find("Back");
        Transform exitTr = this.transform.Find("UI").Find("Exit");
        Transform settingTr = this.transform.Find("UI").Find("Setting");
        if (!menuShows)
        {
            ColorBlock block = this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors;
            block.normalColor = defaulHighlightColor;
            block.highlightedColor = defaulHighlightColor;
            this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors = block;

            if (loadingSceneID == 2)
            {
                exitTr.gameObject.SetActive(true);
                exitTr.GetComponent<Image>().DOFade(1, 0.5f);
                exitTr.Find("Text").GetComponent<Text>().DOFade(1, 0.5f);

                settingTr.gameObject.SetActive(true);
                settingTr.GetComponent<Image>().DOFade(1, 0.5f);
                settingTr.Find("Text").GetComponent<Text>().DOFade(1, 0.5f);

            }
            else if (loadingSceneID > 2)
            {
                backTr.gameObject.SetActive(true);
                backTr.GetComponent<Image>().DOFade(1, 0.5f);
                backTr.Find("Text").GetComponent<Text>().DOFade(1, 0.5f);

                settingTr.gameObject.SetActive(true);
                settingTr.GetComponent<Image>().DOFade(1, 0.5f);
                settingTr.Find("Text").GetComponent<Text>().DOFade(1, 0.5f);
            }


            menuShows = true;
        }
        else
        {
            ColorBlock block = this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors;
            block.normalColor = defaultNormalColor;
            block.highlightedColor = defaultNormalColor;
            this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors = block;

            // Closing fades out and deactivates all three buttons, whichever of them were shown.
            exitTr.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
            {
                InactiveButton(this.transform.Find("UI").Find("Exit"));
            });
            backTr.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
            {
                InactiveButton(this.transform.Find("UI").Find("Back"));
            });
            settingTr.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
            {
                InactiveButton(this.transform.Find("UI").Find("Setting"));
            });

            this.transform.Find("UI").Find("Menu").GetComponent<Button>().colors = block;
            menuShows = false;
        }
    }
}
