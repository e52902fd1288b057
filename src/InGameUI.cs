/*
 * Drives the in-level UI canvas. Awake copies inspector references into static fields so other
 * code can reach panels without an instance. Update handles Escape, adjusts canvas scaling to the
 * screen's aspect ratio, refreshes the setting icons, recomputes menuActive and rewrites the note
 * counter when it changes. Button handlers toggle panels and play a click sound. A hint request
 * shows a rewatch, all-levels, coin-spending or purchase screen. Purchase buttons queue which
 * panels to open and close, and endLoading applies them when told the load succeeded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class InGameUI : MonoBehaviour
{
    public GameObject hintsScreen;
    public GameObject hintsBuyScreen;
    public GameObject hintsRewatchScreen;
    public GameObject hintsWatchAllLevels;
    public GameObject walkthroughScreen;
    public GameObject menuScreen;
    public GameObject gameplayScreen;

    public GameObject rotationHintX;
    public GameObject rotationHintY;
    public GameObject backButtonRef;
    public GameObject helpButtonRef;

    public GameObject screenOverlayRef;
    public GameObject tutorialDragDownRef;
    public GameObject tutorialDragLeftRef;
    public GameObject tutorialDragRightRef;
    public GameObject tutorialItemRef;
    public GameObject tutorialPlaceKeyRef;

    public GameObject levelNameRef;

    public GameObject[] slotsRef;
    public GameObject[] slotsWalkhtroughRef;
    public GameObject actionCameraFrameRef;
    public GameObject pointerRef;

    public GameObject loadingRef;
    public GameObject menuOffscreenLeft;
    public GameObject menuOffscreenRight;
    public GameObject menuOnScreen;
    public GameObject menuPanelMain;
    public GameObject menuPanelNotes;
    public GameObject menuButtonRef;
    /// <summary>
    /// Static copies of the inspector references below, filled in Awake.
    /// </summary>
    public static Image rotationHintXImage;
    public static Image rotationHintYImage;
    public static GameObject backButton;
    public static GameObject helpButton;
    public static GameObject actionCameraFrame;
    public static GameObject gameplay;
    /// <summary>
    /// Set in Awake to this canvas object.
    /// </summary>
    public static GameObject canvas = null;
    public static Image screenOverlay;

    public static Image tutorialDragDown;
    public static Image tutorialDragLeft;
    public static Image tutorialDragRight;
    public static Image tutorialPlaceKey;
    public static Image tutorialItem;
    public static Image fastForward;
    public Image fastForwardRef;

    public static GameObject loading;
    public static Image pointer;
    public static Text levelName;

    public Text coinCount;

    public static GameObject[] slots;
    public static GameObject[] slotsWalkthrough;

    public Text musicSetting;
    public Text soundSetting;

    /// <summary>
    /// Recomputed every Update from the menu and hint panels.
    /// </summary>
    public static bool menuActive = false;

    /// <summary>
    /// Taken from the Canvas's worldCamera in Awake.
    /// </summary>
    public static Camera uiCamera;

    public static Note note;
    public Note noteRef;
    public static Note[] notesMenu;
    public Note[] menuNotesRef;

    /// <summary>
    /// Panels queued by a purchase button; a successful endLoading shows the first and hides the
    /// second, and every endLoading call clears both.
    /// </summary>
    private static GameObject afterLoadingOpen;
    private static GameObject afterLoadingClose;

    public GameObject watchAds;

    private CanvasScaler canvasScaler;

    public Text noteButton;

    /// <summary>
    /// -1 never equals a real count of 0 to 3, so the first Update always writes the label.
    /// </summary>
    private int noteCountLast = -1;

    public GameObject discount25;
    public GameObject discount40;
    public GameObject hintGlowRef;
    public static GameObject hintGlow;

    public void Awake()
    {
        // PlayerSave is initialised before anything else here; Start and Update then read
        // PlayerSave.current.
        PlayerSave.init();

        // The statics are reassigned on each Awake, so they point at the most recently awoken
        // canvas.
        InGameUI.rotationHintXImage = this.rotationHintX.GetComponent<Image>();
        InGameUI.rotationHintYImage = this.rotationHintY.GetComponent<Image>();
        InGameUI.backButton = this.backButtonRef;
        InGameUI.helpButton = this.helpButtonRef; 
        InGameUI.hintGlow = this.hintGlowRef; 
        InGameUI.actionCameraFrame = this.actionCameraFrameRef;

        InGameUI.screenOverlay = this.screenOverlayRef.GetComponent<Image>();
        InGameUI.tutorialDragDown = this.tutorialDragDownRef.GetComponent<Image>();
        InGameUI.tutorialDragLeft = this.tutorialDragLeftRef.GetComponent<Image>();
        InGameUI.tutorialDragRight = this.tutorialDragRightRef.GetComponent<Image>();
        InGameUI.tutorialItem = this.tutorialItemRef.GetComponent<Image>();
        InGameUI.tutorialPlaceKey = this.tutorialPlaceKeyRef.GetComponent<Image>();

        InGameUI.pointer = this.pointerRef.GetComponent<Image>();

        InGameUI.levelName = this.levelNameRef.GetComponent<Text>();

        InGameUI.slots = this.slotsRef;
        InGameUI.slotsWalkthrough = this.slotsWalkhtroughRef;
        InGameUI.gameplay = this.gameplayScreen;

        InGameUI.notesMenu = this.menuNotesRef;

        InGameUI.loading = this.loadingRef;

        InGameUI.note = this.noteRef;
        InGameUI.canvas = this.gameObject;

        // Reset here because static fields keep their value across scene loads.
        InGameUI.menuActive = false;

        InGameUI.uiCamera = this.GetComponent<Canvas>().worldCamera;
        canvasScaler = this.GetComponent<CanvasScaler>();

        InGameUI.fastForward = this.fastForwardRef;
    }

    public void OnDestroy()
    {
        // After this object is destroyed, showLoading and endLoading see null and skip the loading
        // panel; the other statics stay set.
        InGameUI.loading = null;
    }

    // Use this for initialization
    void Start()
    {
        Menu.commonInit();

        // Counts the non-zero entries among the first three unlockedPages. One or more hides
        // discount40, and two or more also hides discount25.
        int unlockCount = (PlayerSave.current.unlockedPages[0] != 0 ? 1 : 0) +
                          (PlayerSave.current.unlockedPages[1] != 0 ? 1 : 0) +
                          (PlayerSave.current.unlockedPages[2] != 0 ? 1 : 0);

        if (unlockCount > 0)
        {
            discount40.SetActive(false);
        }

        if (unlockCount > 1)
        {
            discount25.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Products.update();

        // Escape closes an open menu and slides the notes panel back; otherwise it opens the menu
        // only when no hint or walkthrough panel is showing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (this.menuScreen.activeSelf)
            {
                this.menuScreen.SetActive(false);
                this.menuNotesBack();
            }
            else if (!this.hintsScreen.activeSelf && !this.hintsBuyScreen.activeSelf && !this.hintsRewatchScreen.activeSelf && !this.hintsWatchAllLevels.activeSelf && !this.walkthroughScreen.activeSelf)
            {
                this.menuScreen.SetActive(true);
            }
        }

        // When height/width is above 1.76, the match value drops by 1.089472 per unit of extra
        // ratio. Example: a ratio of 2.0 gives 1 - 0.24 × 1.089472 ≈ 0.739. Above about 2.678 the
        // value goes below 0.
        float baseProportion = 1.0f;
        float proportion = (float)Screen.height / (float)Screen.width;

        if (proportion > 1.76f)
        {
          baseProportion = 1.0f - ((proportion - 1.76f) * 1.089472f);
        }

        // Written only when it differs from the current value.
        if(canvasScaler.matchWidthOrHeight != baseProportion)
        {
            canvasScaler.matchWidthOrHeight = baseProportion;
        }


        // Chooses one of two glyph characters for each setting's on or off state.
        soundSetting.text = PlayerSave.current.soundEnabled ? "\uF028" : "\uF026";
        musicSetting.text = PlayerSave.current.musicEnabled ? "\uF028" : "\uF026";

        // The walkthrough screen is not part of this flag.
        InGameUI.menuActive = (this.menuScreen.activeSelf || this.hintsScreen.activeSelf || this.hintsBuyScreen.activeSelf || this.hintsRewatchScreen.activeSelf || this.hintsWatchAllLevels.activeSelf);

        if (this.hintsScreen.activeSelf)
            this.coinCount.text = Localization.translate("%currentCoins%: " + PlayerSave.current.coins);

        // Hidden again on every frame.
        watchAds.SetActive(false);
        Menu.updateAnimations();

        // Each level's notesCollected entry is a bit mask with bits 1, 2 and 4 for its three
        // notes, indexed by lastLevel - 1. Example: a value of 5 has two bits set and shows
        // "(2/3)".
        int notesCurrent = 0;
        if (Menu.lastLevel > 0)
        {
            if((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 1) != 0)
                notesCurrent++;

            if((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 2) != 0)
                notesCurrent++;

            if((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 4) != 0)
                notesCurrent++;
        }

        if(notesCurrent != noteCountLast)
        {
            this.noteButton.text = "(" + notesCurrent + "/3)";
            noteCountLast = notesCurrent;
        }

        // Level 0 hides the note button's parent object.
        if (CameraControls.levelNumber == 0)
            this.noteButton.gameObject.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Quest returned by the last paid walkthrough; help compares it with the next quest to offer a
    /// free rewatch.
    /// </summary>
    private string lastWatchedHint;

    public void rateNow()
    {
        Application.OpenURL(Publisher.rateUrl);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public static void showLoading()
    {
        // Does nothing when no loading panel is registered or it has been cleared by OnDestroy.
        if (InGameUI.loading != null)
        {
            InGameUI.loading.SetActive(true);
        }
    }

    /// <summary>
    /// Queued panels change only on success while a loading panel exists, but the queue is cleared
    /// in every case.
    /// </summary>
    public static void endLoading(bool success)
    {
        if (InGameUI.loading != null)
        {
            if (success)
            {
                if (InGameUI.afterLoadingOpen != null)
                    InGameUI.afterLoadingOpen.SetActive(true);

                if (InGameUI.afterLoadingClose != null)
                    InGameUI.afterLoadingClose.SetActive(false);
            }

            InGameUI.loading.SetActive(false);
        }

        InGameUI.afterLoadingOpen = null;
        InGameUI.afterLoadingClose = null;
    }

    public void menu()
    {
        // Ignored while the action camera frame or the note is showing; help and back use the same
        // guard.
        if (!InGameUI.actionCameraFrame.activeSelf && !InGameUI.note.gameObject.activeSelf)
        {
            this.menuScreen.SetActive(true);
            AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
        }
    }
    public void menuMusic()
    {
        // The toggle is saved straight away.
        PlayerSave.current.musicEnabled = !PlayerSave.current.musicEnabled;
        PlayerSave.flush();

        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }
    public void menuSound()
    {
        PlayerSave.current.soundEnabled = !PlayerSave.current.soundEnabled;
        PlayerSave.flush();

        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }
    /// <summary>
    /// Counts every press, including those ignored by the guard below.
    /// </summary>
    public static int helpClicked;
    public void help()
    {
        helpClicked++;
        if (!InGameUI.actionCameraFrame.activeSelf && !InGameUI.note.gameObject.activeSelf)
        {
            Analytics.CustomEvent("Quest_" + CameraControls.levelNumber + "_" + CameraControls.getNextQuest());
            
            // The same quest as the last paid hint opens the rewatch screen. Otherwise, with
            // showAds off the all-levels screen opens, with coins left the spend screen opens, and
            // with no coins the buy screen opens.
            if (lastWatchedHint != string.Empty && lastWatchedHint == CameraControls.getNextQuest())
            {
                this.hintsRewatchScreen.SetActive(true);
            }
            else
            {
                if(!PlayerSave.current.showAds)
                {
                    this.hintsWatchAllLevels.SetActive(true);                
                }
                else
                {
                    if (PlayerSave.current.coins > 0)
                    {
                        this.hintsScreen.SetActive(true);
                    }
                    else
                    {
                        this.hintsBuyScreen.SetActive(true);
                    }
                }
            }
            
            AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
        }
    }

    public void back()
    {
        if (!InGameUI.actionCameraFrame.activeSelf && !InGameUI.note.gameObject.activeSelf)
        {
            CameraControls.back();
        }
    }

    public void hintsAllLevelsBack()
    {
        this.hintsWatchAllLevels.SetActive(false);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void hintsBack()
    {
        this.hintsScreen.SetActive(false);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void hintsWatchHint()
    {
        // Stores the watched quest so a later help press on the same quest offers a rewatch, then
        // closes every hint panel, shows the walkthrough and deducts one coin.
        this.lastWatchedHint = CameraControls.playWalkthrough();
        this.walkthroughScreen.SetActive(true);
        this.hintsBuyScreen.SetActive(false);
        this.gameplayScreen.SetActive(false);
        this.hintsScreen.SetActive(false);

        this.hintsWatchAllLevels.SetActive(false);

        PlayerSave.current.coins--;
        PlayerSave.flush();

        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void hintsReplayBack()
    {
        this.hintsRewatchScreen.SetActive(false);
        this.hintsScreen.SetActive(false);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void hintsReplay()
    {
        // Replays without deducting a coin or changing lastWatchedHint.
        CameraControls.playWalkthrough();
        this.walkthroughScreen.SetActive(true);
        this.hintsRewatchScreen.SetActive(false);
        this.gameplayScreen.SetActive(false);
        this.hintsScreen.SetActive(false);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void walkthroughClose()
    {
        this.gameplayScreen.SetActive(true);
        this.walkthroughScreen.SetActive(false);
        CameraControls.closeWalkthrough();
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void menuBack()
    {
        this.menuScreen.SetActive(false);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void menuExitToMenu()
    {
        Analytics.CustomEvent("LevelQuit_" + CameraControls.levelNumber);
        SceneManager.LoadScene("MainMenu");
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void menuNotes()
    {
        // Slides the main panel off to the left and the notes panel on screen.
        Menu.animate(this.menuPanelMain, this.menuOffscreenLeft, 0.5f, 0);
        Menu.animate(this.menuPanelNotes, this.menuOnScreen, 0.5f, 0);

        // Reads index lastLevel - 1 without the guard Update uses, so it needs lastLevel of at
        // least 1.
        InGameUI.setupNote(this.menuNotesRef[0], (PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 1) != 0);
        InGameUI.setupNote(this.menuNotesRef[1], (PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 2) != 0);
        InGameUI.setupNote(this.menuNotesRef[2], (PlayerSave.current.notesCollected[Menu.lastLevel - 1] & 4) != 0);

        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void menuNotesBack()
    {
        Menu.animate(this.menuPanelMain, this.menuOnScreen, 0.5f, 0);
        Menu.animate(this.menuPanelNotes, this.menuOffscreenRight, 0.5f, 0);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void noteClose()
    {
        Note note = InGameUI.note;
        // The button and texts are switched off at once, before the fade and move animations
        // start.
        note.gameObject.GetComponent<Button>().enabled = false;

        note.date.enabled = false;
        note.text.enabled = false;
        note.footer.enabled = false;
        note.count.enabled = false;
        Menu.animateActive(note.gameObject, false, 0.5f, 0.1f);
        Menu.animateColor(note.gameObject, new Color(1,1,1,0), 0.5f, 0.1f);
        Menu.animate(note.gameObject, this.menuButtonRef, 0.5f, 0);
        Menu.animate(note.gameObject, note.gameObject, 0.0f, 0.6f);
        AudioPlayer.play2D(new Sound(AudioLib.noteStore, false, 50, 70, 1));
    }

    private static void setupNote(Note note, bool discovered)
    {
        // Shows the note's content when discovered, or only its not-found label otherwise.
        note.date.enabled = discovered;
        note.text.enabled = discovered;
        note.footer.enabled = discovered;
        note.notFound.enabled = !discovered;
    }

    public static void noteOpen()
    {
        // Starts fully transparent and re-enables every part that noteClose disabled before fading
        // in.
        InGameUI.note.gameObject.SetActive(true);
        InGameUI.note.GetComponent<CanvasGroup>().alpha = 0.0f;
        InGameUI.note.gameObject.GetComponent<Button>().enabled = true;
        InGameUI.note.date.enabled = true;
        InGameUI.note.text.enabled = true;
        InGameUI.note.footer.enabled = true;
        InGameUI.note.count.enabled = true;

        Menu.animateColor(InGameUI.note.gameObject, new Color(1, 1, 1, 1), 0.3f, 0.4f);
    }
    #region New InApp
    public void buyBack()
    {
        this.hintsBuyScreen.SetActive(false);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void buyCoinsSmall()
    {
        // Queued before the purchase so a successful endLoading swaps the buy screen for the hint
        // screen.
        InGameUI.afterLoadingClose = this.hintsBuyScreen;
        InGameUI.afterLoadingOpen = this.hintsScreen;

        Products.purchase("com.draledor.faraway.coins_small");
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void buyCoinsBig()
    {
        InGameUI.afterLoadingClose = this.hintsBuyScreen;
        InGameUI.afterLoadingOpen = this.hintsScreen;

        Products.purchase("com.draledor.faraway.coins_big");
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }

    public void buyAllLevels()
    {
        InGameUI.afterLoadingClose = this.hintsBuyScreen;
        // On success this opens the all-levels screen instead of the hint screen.
        InGameUI.afterLoadingOpen = this.hintsWatchAllLevels;

        Products.purchase("com.draledor.faraway.all_levels");
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick, false, 50, 70, 1));
    }
    #endregion

    public void watchRewardsAd()
    {
    }
}
