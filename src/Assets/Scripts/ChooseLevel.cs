/*
 * Drives a level-select screen with an intro curtain, a "game" list of level buttons and a "story"
 * list of chapter buttons, using DOTween sequences whose completion callbacks move control from
 * one step to the next. InitData fades the title out and chains ShowModeSelect, ShowModeText and
 * CanSelectMode, after which ModeToGame or ModeToStory records each list's buttons and start
 * positions and shows one list. StartSwitchMode and FinishSwitch toggle between the lists behind a
 * fading mask. Three flags gate input: canTap for the curtain choice, canClickButton for list and
 * switch buttons, and canSwitchToStory for which list a switch shows. The chosenLevel and
 * preButton fields carry the current selection between the content, story, slider and PlayGame
 * handlers.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChooseLevel:LevelManager
{
    /// <summary>
    /// Filled by ModeToGame or ModeToStory from the children of gameTr and storyTr, so
    /// ShowGameSelect and ShowStorySelect must not run before one of those has run.
    /// </summary>
    public Transform[] gameSelectTr,storySelectTr;
    /// <summary>
    /// Positions captured at the same time as the transforms, used to snap entries of the hidden
    /// list back off to their starting places when the other list is shown.
    /// </summary>
    public Vector3[] gameStartPos,storyStartPos; 
    /// <summary>
    /// Set true only in FairyKeepMoving, once the fairy has reached its stop, and cleared when a
    /// mode switch starts; it gates ShowContent, ShowStory and StartSwitchMode.
    /// </summary>
    public bool canClickButton;
    public Transform gameTr,storyTr,textTr;
    Slider storySlider;
    /// <summary>
    /// Holds the button argument minus two, so PlayGame adds two back; a button passing 3 stores 1
    /// and opens screen 3.
    /// </summary>
    int chosenLevel=0;

    Transform fairyTr,fairyModel;
    Vector3 fairyStartPos;

    public bool canTap;


    Vector3 preTouchPos=new Vector3();
    /// <summary>
    /// The level or chapter button last pressed; it is kept non-interactable while selected and
    /// re-enabled when another is chosen or a mode is entered.
    /// </summary>
    Button preButton;
    /// <summary>
    /// True while the game list is showing, telling FinishSwitch to move to the story list next;
    /// false while the story list is showing.
    /// </summary>
    bool canSwitchToStory=false;

    StoryText storyText;
    /// <summary>
    /// Resets all flags, looks up the UI children by name, hides the lists and fades their texts to
    /// zero alpha so later DOFade calls can fade them in. The last step starts the title fades,
    /// whose completion begins the intro chain.
    /// </summary>
    public override void InitData()
    {
        canTap=false;
        canClickButton=false;

        canSwitchToStory=false;

        chosenLevel=0;

        fairyTr=transform.Find("Fairy");
        fairyModel=fairyTr.Find("Fairy");

        fairyStartPos=new Vector3(-128,30,0f);

        gameTr=transform.Find("UI").Find("Level");
        storyTr=transform.Find("UI").Find("Story");
        textTr=transform.Find("UI").Find("StoryBoard").Find("Story");

        storySlider=transform.Find("UI").Find("Slider").Find("Slider").GetComponent<Slider>(); 

        gameTr.gameObject.SetActive(false);
        storyTr.gameObject.SetActive(false);

        transform.Find("UI").Find("Play").gameObject.SetActive(false);
        transform.Find("UI").Find("Play").Find("Text").GetComponent<Text>().DOFade(0f,.5f);
        transform.Find("UI").Find("BGBox").GetComponent<Image>().DOFade(0f,.5f);

        textTr.gameObject.SetActive(false);
        textTr.Find("Text").GetComponent<Text>().text="The Ray of the Sunlight";
         textTr.Find("Text").GetComponent<Text>().DOFade(0f,.5f);


         // The UI canvas renders through the shared UI camera rather than the main one.
         transform.Find("UI").GetComponent<Canvas>().worldCamera=GameSceneManager._instance.uiCamera.GetComponent<Camera>();

         Camera.main.transform.position=new Vector3(0f,0f,-30f);

         Camera.main.transform.GetComponent<Camera>().backgroundColor=new Color(0f,0f,0f,255);
         Camera.main.transform.GetComponent<Camera>().fieldOfView=60;
        
        SoundsManager._instance.InitData(null);

        SoundsManager._instance.CrossFade(SoundsManager._instance.preBGM,SoundsManager._instance.defaultBGM,0f,1f,1f,2f);

        // Created once here and reused by ShowStory for every chapter.
        storyText=new StoryText();

       canTap=false;




        GameSceneManager._instance.BGTr.Find("BG").position=new Vector3(-55f,45f,0f);
        GameSceneManager._instance.BGTr.Find("BG").localScale=new Vector3(4f,4f,1f);
        // Only this title's fade carries the callback, so the curtain intro starts once, about one
        // second after InitData.
        GameSceneManager._instance.BGTr.Find("Title_0").GetComponent<SpriteRenderer>().DOFade(0f,.5f).SetDelay(.5f).OnComplete(ShowModeSelect);
        GameSceneManager._instance.BGTr.Find("Title_1").GetComponent<SpriteRenderer>().DOFade(0f,.5f).SetDelay(.5f);
        

        
        
    }

    /// <summary>
    /// Passes the main camera to the base class update routine.
    /// </summary>
    public override void UpdateData_03()
    {
         BasicUpdateData_03(Camera.main);
    }

    /// <summary>
    /// Slides the curtain pieces in with their buttons disabled; the fairy's 1.5 s move is the
    /// longest and its completion starts ShowModeText.
    /// </summary>
    void ShowModeSelect()
    {
        transform.Find("UI").Find("Curtain").gameObject.SetActive(true);

        transform.Find("UI").Find("Curtain").Find("Goblin").DOMoveX(-45,1.5f).SetEase(Ease.InOutCubic);
        transform.Find("UI").Find("Curtain").Find("Fairy").DOMoveX(45,1.5f).SetEase(Ease.InOutCubic).OnComplete(ShowModeText);
        transform.Find("UI").Find("Curtain").Find("Left").DOMoveX(-53,1f).SetEase(Ease.InOutCubic);
        transform.Find("UI").Find("Curtain").Find("Right").DOMoveX(53,1f).SetEase(Ease.InOutCubic);

        transform.Find("UI").Find("Curtain").Find("Left").GetComponent<Button>().interactable=false;
         transform.Find("UI").Find("Curtain").Find("Right").GetComponent<Button>().interactable=false;
        

    }

    /// <summary>
    /// Fades both curtain labels in after a 0.5 s delay; the right label's completion enables the
    /// choice, so taps are ignored until the labels are fully visible.
    /// </summary>
    void ShowModeText()
    {
      transform.Find("UI").Find("Curtain").Find("Left").Find("Text").GetComponent<Text>().DOFade(1f,1f).SetDelay(.5f);
      transform.Find("UI").Find("Curtain").Find("Right").Find("Text").GetComponent<Text>().DOFade(1f,1f).SetDelay(.5f).OnComplete(CanSelectMode);
    }

    void CanSelectMode()
    {
        canTap=true;
        transform.Find("UI").Find("Curtain").Find("Left").GetComponent<Button>().interactable=true;
        transform.Find("UI").Find("Curtain").Find("Right").GetComponent<Button>().interactable=true;
    }

    /// <summary>
    /// Clears the curtain, starts the slow background pan and zoom, captures every child of both
    /// lists with its current position, then shows the game list.
    /// </summary>
    public void ModeToGame()
    {
        if(canTap)
        {
            transform.Find("UI").Find("Curtain").Find("Goblin").DOMoveX(-240,1.5f).SetEase(Ease.InOutCubic);
            transform.Find("UI").Find("Curtain").Find("Fairy").DOMoveX(240,1.5f).SetEase(Ease.InOutCubic);
            transform.Find("UI").Find("Curtain").Find("Left").DOMoveX(-200,1f).SetEase(Ease.InOutCubic);
            transform.Find("UI").Find("Curtain").Find("Right").DOMoveX(200,1f).SetEase(Ease.InOutCubic);
           
           transform.Find("UI").Find("Curtain").Find("Left").Find("Text").GetComponent<Text>().DOFade(0f,.5f);
           transform.Find("UI").Find("Curtain").Find("Right").Find("Text").GetComponent<Text>().DOFade(0f,.5f);

            GameSceneManager._instance.BGTr.Find("BG").DOScale(new Vector3(1.5f,1.5f,1f),30f);
            GameSceneManager._instance.BGTr.Find("BG").DOMove(new Vector3(0f,5f,0f),20f);

            fairyTr.gameObject.SetActive(true);
            transform.Find("UI").Find("BGBox").GetComponent<Image>().DOFade(.3f,1f).SetDelay(1f);

            // Positions are recorded here, before any list animation, so they are the off-screen
            // starting places that ShowStorySelect and ShowGameSelect later restore.
            int count=gameTr.childCount;
            gameSelectTr=new Transform[count];
            gameStartPos=new Vector3[count];
            for(int i=0;i<count;i++)
            {
                Transform t=gameTr.GetChild(i);
                gameSelectTr[i]=t;
                gameStartPos[i]=t.position;
            }
            count=storyTr.childCount;
            storySelectTr=new Transform[count];
            storyStartPos=new Vector3[count];
            for(int i=0;i<count;i++)
            {
                Transform t=storyTr.GetChild(i);
                storySelectTr[i]=t;
                storyStartPos[i]=t.position;
            }


            ShowGameSelect();


            // The switch button names the mode it leads to, not the current one, and fades in two
            // seconds later while the list slides in.
            transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().text="Story Mode";
            transform.Find("UI").Find("ChooseMode").gameObject.SetActive(true);
            transform.Find("UI").Find("ChooseMode").GetComponent<Image>().DOFade(1f,.5f).SetDelay(2f);
            transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().DOFade(1f,.5f).SetDelay(2f);
            transform.Find("UI").Find("Slider").GetComponent<CanvasGroup>().alpha=0f;

             Debug.Log( transform.Find("UI").Find("Slider").GetComponent<CanvasGroup>().alpha);
            // Cleared so a second tap on the curtain cannot rebuild the arrays or restart the
            // animations.
            canTap=false;

            if(preButton!=null)
            {
                preButton.interactable=true;
                preButton=null;
            }

            // The background colour loop runs forever, so it is started only when no tween is
            // already running on that renderer; a second entry would otherwise stack another loop.
            if(!DOTween.IsTweening(GameSceneManager._instance.BGTr.Find("BG").GetComponent<SpriteRenderer>()))
            {
                GameSceneManager._instance.BGTr.Find("BG").GetComponent<SpriteRenderer>().DOColor(new Color32(103,122,158,255),5f).SetLoops(-1,LoopType.Yoyo);
               

            }

           
        }

    }

     /// <summary>
     /// Same sequence as ModeToGame, except that it opens the story list and labels the switch
     /// button "Game Mode".
     /// </summary>
     public void ModeToStory()
    {
        if(canTap)
        {
             transform.Find("UI").Find("Curtain").Find("Goblin").DOMoveX(-240,1.5f).SetEase(Ease.InOutCubic);
            transform.Find("UI").Find("Curtain").Find("Fairy").DOMoveX(240,1.5f).SetEase(Ease.InOutCubic);
            transform.Find("UI").Find("Curtain").Find("Left").DOMoveX(-200,1f).SetEase(Ease.InOutCubic);
            transform.Find("UI").Find("Curtain").Find("Right").DOMoveX(200,1f).SetEase(Ease.InOutCubic);
           
           transform.Find("UI").Find("Curtain").Find("Left").Find("Text").GetComponent<Text>().DOFade(0f,.5f);
           transform.Find("UI").Find("Curtain").Find("Right").Find("Text").GetComponent<Text>().DOFade(0f,.5f);

            GameSceneManager._instance.BGTr.Find("BG").DOScale(new Vector3(1.5f,1.5f,1f),30f);
            GameSceneManager._instance.BGTr.Find("BG").DOMove(new Vector3(0f,5f,0f),20f);

            fairyTr.gameObject.SetActive(true);
            transform.Find("UI").Find("BGBox").GetComponent<Image>().DOFade(.3f,1f).SetDelay(1f);

            int count=gameTr.childCount;
            gameSelectTr=new Transform[count];
            gameStartPos=new Vector3[count];
            for(int i=0;i<count;i++)
            {
                Transform t=gameTr.GetChild(i);
                gameSelectTr[i]=t;
                gameStartPos[i]=t.position;
            }
            count=storyTr.childCount;
            storySelectTr=new Transform[count];
            storyStartPos=new Vector3[count];
            for(int i=0;i<count;i++)
            {
                Transform t=storyTr.GetChild(i);
                storySelectTr[i]=t;
                storyStartPos[i]=t.position;
            }

            ShowStorySelect();

            transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().text="Game Mode";
            transform.Find("UI").Find("ChooseMode").gameObject.SetActive(true);
            transform.Find("UI").Find("ChooseMode").GetComponent<Image>().DOFade(1f,.5f).SetDelay(2f);
            transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().DOFade(1f,.5f).SetDelay(2f);

            transform.Find("UI").Find("Slider").GetComponent<CanvasGroup>().alpha=0f;
            canTap=false;

            if(preButton!=null)
            {
                preButton.interactable=true;
                preButton=null;
            }

            if(!DOTween.IsTweening(GameSceneManager._instance.BGTr.Find("BG").GetComponent<SpriteRenderer>()))
            {
                GameSceneManager._instance.BGTr.Find("BG").GetComponent<SpriteRenderer>().DOColor(new Color32(103,122,158,255),5f).SetLoops(-1,LoopType.Yoyo);

            }


        }
    }
    /// <summary>
    /// Shows the game list and hides the story list, resets the fairy and the story slider, fades
    /// the mask and menu, then slides each game button in. canSwitchToStory is set so the next
    /// switch goes to the story list.
    /// </summary>
    public void ShowGameSelect()
    {
        gameTr.gameObject.SetActive(true);
        storyTr.gameObject.SetActive(false);

        transform.Find("UI").Find("Play").gameObject.SetActive(false);

        canSwitchToStory=true;
        storySlider.value=0f;

        // Killing the fairy's tweens first stops a running FairyKeepMoving or FairyRotate from
        // moving it after it is snapped back to its start.
        DOTween.Kill(fairyTr);
        DOTween.Kill(fairyModel);
        fairyTr.position=fairyStartPos;
        fairyModel.DORotate(new Vector3(0,90,0),.1f);

        // Fades out the mask that FinishSwitch faded in before calling this method.
        GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(0f,.5f);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").gameObject.SetActive(true);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").GetComponent<Image>().DOFade(1f,1f).SetDelay(1);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").Find("Text").GetComponent<Text>().DOFade(1f,1f).SetDelay(1);

        textTr.gameObject.SetActive(true);
        textTr.Find("Text").GetComponent<Text>().text="The Ray of Sunlight";
        textTr.Find("Text").GetComponent<Text>().DOFade(1f,1f).SetDelay(.5f);

        for(int i=0;i<gameSelectTr.Length;i++)
        {
            // The index and transform are copied into locals so each completion lambda gets its
            // own values instead of sharing the loop variable.
            int id=i;

            Transform tr=gameSelectTr[id];

            gameSelectTr[id].DOMoveX(-42.5f,1f).OnComplete(()=>{ShowGameButton(tr,id);}).SetDelay(.2f).SetEase(Ease.InOutCubic);

            // Buttons stay disabled and invisible during the slide; ShowGameButton decides
            // afterwards whether each one becomes usable.
            gameSelectTr[id].GetComponent<Button>().interactable=false;
            gameSelectTr[id].GetComponent<Image>().color=new Color(1f,1f,1f,0f);
        }

        for(int i=0;i<storySelectTr.Length;i++)
        {

            // Stops any slide still running on the story entries so they can be reset to their
            // recorded start positions.
            DOTween.Kill(storySelectTr[i]);
            storySelectTr[i].position=storyStartPos[i];

        }

        // The fairy's arrival at x = -40 calls FairyKeepMoving, which is what turns canClickButton
        // back on.
        fairyTr.DOMoveX(-40,1f).OnComplete(FairyKeepMoving).SetDelay(.5f).SetEase(Ease.InOutCubic);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").gameObject.SetActive(true);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").GetComponent<Image>().DOFade(1f,1f).SetDelay(1);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").Find("Text").GetComponent<Text>().DOFade(1f,1f).SetDelay(1);
    }

    /// <summary>
    /// Mirror of ShowGameSelect for the story list. It clears canSwitchToStory, slides the chapter
    /// buttons in, resets the game buttons to their start positions and fades the Play button out.
    /// </summary>
    public void ShowStorySelect()
    {
        storyTr.gameObject.SetActive(true);
        gameTr.gameObject.SetActive(false);

        transform.Find("UI").Find("Play").gameObject.SetActive(false);

        canSwitchToStory=false;
        storySlider.value=0f;

        DOTween.Kill(fairyTr);
        DOTween.Kill(fairyModel);
        fairyTr.position=fairyStartPos;
        fairyModel.DORotate(new Vector3(0,90,0),.1f);
        GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(0f,.5f);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").gameObject.SetActive(true);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").GetComponent<Image>().DOFade(1f,1f).SetDelay(1f);
        GameSceneManager._instance.transform.Find("UI").Find("Menu").Find("Text").GetComponent<Text>().DOFade(1f,1f).SetDelay(1f);

        textTr.gameObject.SetActive(true);
        textTr.Find("Text").GetComponent<Text>().text="The Ray of Sunlight";
        textTr.Find("Text").GetComponent<Text>().DOFade(1f,1f).SetDelay(.5f);
        for(int i=0;i<storySelectTr.Length;i++)
        {
            Transform tr=storySelectTr[i];
            int id=i;
            // Locals copied as in ShowGameSelect; each completion passes its own index to
            // ShowStoryButton.
            storySelectTr[id].DOMoveX(-42.5f,1f).OnComplete(()=>{ShowStoryButton(tr,id);}).SetDelay(.2f).SetEase(Ease.InOutCubic) ;


        }

        for(int i=0;i<gameSelectTr.Length;i++)
        {
            DOTween.Kill(gameSelectTr[i]);
            gameSelectTr[i].position=gameStartPos[i];

        }

        fairyTr.DOMoveX(-40,1f).OnComplete(FairyKeepMoving).SetDelay(.5f).SetEase(Ease.InOutCubic);

        transform.Find("UI").Find("Play").GetComponent<Image>().DOFade(0f,1f);
        transform.Find("UI").Find("Play").Find("Text").GetComponent<Text>().DOFade(0f,1f);


    }

    /// <summary>
    /// Gives the button a final x that alternates between two columns, then enables it only if its
    /// index is below both the unlocked count and the level maximum.
    /// </summary>
    public void ShowGameButton(Transform _tr,int _id)
    {
        // Even indices end at x = -45 and odd ones at x = -40: index 2 gives -45 + 0*5 and index 3
        // gives -45 + 1*5.
        _tr.DOMoveX(-45+(_id%2)*5,.5f).SetEase(Ease.InOutCubic).SetDelay(.5f);

        // With unlockedLevel 2, only indices 0 and 1 pass, so the first two buttons become opaque
        // and clickable.
        if(_id<GameManager._instance.unlockedLevel&&_id<GameSceneManager._instance.maxLevel)
        {
            _tr.GetComponent<Button>().interactable=true;
            _tr.GetComponent<Image>().color=new Color(1f,1f,1f,1f);
        }
        else
        {
            _tr.GetComponent<Button>().interactable=false;
            _tr.GetComponent<Image>().color=new Color(1f,1f,1f,0f);
        }

    }

    /// <summary>
    /// Uses the same two-column offset as ShowGameButton, but always enables the button with no
    /// unlock check.
    /// </summary>
    public void ShowStoryButton(Transform _tr,int _id)
    {
        _tr.DOMoveX(-45+(_id%2)*5,.5f).SetEase(Ease.InOutCubic).SetDelay(.5f);
        _tr.GetComponent<Button>().interactable=true;
    }

    /// <summary>
    /// Stores the selection offset by two and fades the current text out over 0.2 s; the new text
    /// is set by ChangeContent when that fade completes.
    /// </summary>
    public void ShowContent(int _level)
    {
        if(canClickButton)
        {
            chosenLevel=_level-2;

            textTr.Find("Text").GetComponent<Text>().DOFade(0f,.2f).OnComplete(ChangeContent);
        }
        
    }

    /// <summary>
    /// Sets the description for chosenLevel 1 to 5 and leaves the text as it was for any other
    /// value, fades it and the Play button in, and moves the disabled state to the pressed button.
    /// </summary>
    void ChangeContent()
    {
        switch(chosenLevel)
        {
            case 1:textTr.Find("Text").GetComponent<Text>().text="THE WORLD\n\nFar beyond ages, life has been beautiful and sensual with the atmosphere blooming and lively with everything in it. The world encompassing the rays of sunlight, the trees it shone on, the forest bright and shining to the eyes thanks to the rays. ";break;
            case 2:textTr.Find("Text").GetComponent<Text>().text="MORE BEAUTIFUL THINGS\n\nAmongst the creatures that left their former niches for the forest were the fairies. The fairy line was always known to be a good one. From generation to generation, they were born to be more beautiful, day in and day out including the fairy godmothers, the tooth fairies and other ones.\n";break;
            case 3:textTr.Find("Text").GetComponent<Text>().text="DIFFERENT SHADES OF CREATURES\n\nLike it was earlier stated, lots of creatures came to habit the forest because of its beautiful and peaceful nature. Other groups of creatures that came in were the gnomes, the goblins, the duendes, the kobolds and the brownies. ";break;
            case 4:textTr.Find("Text").GetComponent<Text>().text="THE BEAUTIFUL MEETING OF DAY AND NIGHT\n\nIt was as though the ancients heard the prayers of Gogmurch the goblin. Something surprising happened the next day. Normally, fairies only appeared during the sunrise and places where there was enough lighting because they thrived in light and rays of sunshine was to them as honey are to bees. \n";break;
            case 5:textTr.Find("Text").GetComponent<Text>().text="SPARKS OF A NEW-FOUND FRIENDSHIP\n\nThe night before, Gogmurch was able to persuade Lola to wait for him and meet him at sunset the next day. Knowing that Lola couldn’t stay in the dark for too long, he decided to make some sacrifices and come out of his cave earlier than he normally would.";break;
        }
        textTr.Find("Text").GetComponent<Text>().DOFade(1f,1f);

        // Play is deactivated whenever a list is shown, so it has to be reactivated before its
        // fades can be seen.
        if(!transform.Find("UI").Find("Play").gameObject.activeInHierarchy)
        {
            transform.Find("UI").Find("Play").gameObject.SetActive(true);
        }
        transform.Find("UI").Find("Play").gameObject.GetComponent<Image>().DOFade(1f,1f);
        transform.Find("UI").Find("Play").Find("Text").GetComponent<Text>().DOFade(1f,1f);

        if(preButton!=null)
        {
            preButton.GetComponent<Button>().interactable=true;

        }

       // The pressed button comes from the event system's current selection, read when the fade
       // completes rather than at click time.
       preButton=EventSystem.current.currentSelectedGameObject.GetComponent<Button>();

        preButton.GetComponent<Button>().interactable=false;



    }

    /// <summary>
    /// Fades the slider in, resets the text to the top, loads chapter chosenLevel (1 to 10) into
    /// the shared StoryText and sizes the slider to the text's end position.
    /// </summary>
    public void ShowStory(int _level)
    {
        if(canClickButton)
        {
             transform.Find("UI").Find("Slider").GetComponent<CanvasGroup>().DOFade(1,.5f);
            textTr.GetComponent<RectTransform>().localPosition=Vector3.zero;

            chosenLevel=_level-2;
            switch(chosenLevel)
            {
                case 1:storyText.Ch1();break;
                case 2:storyText.Ch2();break;
                case 3:storyText.Ch3();break;
                case 4:storyText.Ch4();break;
                case 5:storyText.Ch5();break;
                case 6:storyText.Ch6();break;
                case 7:storyText.Ch7();break;
                case 8:storyText.Ch8();break;
                case 9:storyText.Ch9();break;
                case 10:storyText.Ch10();break;

            }


            
            textTr.Find("Text").GetComponent<Text>().text=storyText.text;
            storySlider.value=0f;
            // SlideOnScreen uses the slider value as the text's local y, so the range 0 to endPosY
            // covers the scroll from the top to the end of the chapter.
            storySlider.maxValue=storyText.endPosY;

            if(preButton!=null)
            {
                preButton.GetComponent<Button>().interactable=true;

            }

            // Same button swap as in ChangeContent: the old selection is re-enabled and the
            // pressed one disabled.
            preButton=EventSystem.current.currentSelectedGameObject.GetComponent<Button>();

            preButton.GetComponent<Button>().interactable=false;


        }

        
    }
    public void UpComing()
    {

    }

    /// <summary>
    /// Blocks further clicks, fades the slider and switch label out, and hands over to FinishSwitch
    /// when the label fade completes.
    /// </summary>
    public void StartSwitchMode()
    {
        if(canClickButton)
        {
            transform.Find("UI").Find("Slider").GetComponent<CanvasGroup>().DOFade(0f,.2f);
            transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().DOFade(0f,.2f).OnComplete(FinishSwitch);
            canClickButton=false;
        }
        

    }
    /// <summary>
    /// Fades the mask to opaque, then shows the other list, which fades the mask out again; the
    /// label is set to the mode reached by the next switch.
    /// </summary>
    void FinishSwitch()
    {
        GameSceneManager._instance.maskTr.gameObject.SetActive(true);

        if(canSwitchToStory)
        {
            GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(1f,.5f).OnComplete(ShowStorySelect);
            transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().text="Game Mode";
        }
        else
        {
            GameSceneManager._instance.maskTr.GetComponent<SpriteRenderer>().material.DOFade(1f,.5f).OnComplete(ShowGameSelect);
            transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().text="Story Mode";
        }
        


        // The label reappears after the 0.5 s delay, when the mask covers the screen.
        transform.Find("UI").Find("ChooseMode").Find("Text").GetComponent<Text>().DOFade(1f,.2f).SetDelay(.5f);


    }

    /// <summary>
    /// Stops the tweens on the background transform, including the pan and zoom started on entering
    /// a mode, then opens the screen for the chosen level, restoring the offset of two.
    /// </summary>
    public void PlayGame()
    {
        DOTween.Kill(GameSceneManager._instance.BGTr.Find("BG"));
        GameSceneManager._instance.OpenANewScreen(chosenLevel+2);
    }

    /// <summary>
    /// Re-enables the list buttons once the fairy stops, then drifts it to x = 60 over 3 s and
    /// turns it around at the end.
    /// </summary>
    void FairyKeepMoving()
    {
        canClickButton=true;
        fairyTr.DOMoveX(60,3f).OnComplete(FairyRotate);
    }
    void FairyRotate()
    {
        fairyModel.DORotate(new Vector3(0,-90,0),.5f);
    }

    /// <summary>
    /// Called as the slider moves; it sets the story text's local y to the slider value and keeps x
    /// and z at zero.
    /// </summary>
    public void SlideOnScreen()
    {
        textTr.GetComponent<RectTransform>().localPosition=new Vector3(0f,storySlider.value,0f);
    }

    


}
