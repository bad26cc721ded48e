/*
 * Drives the game's screen layer around a Board and a City. It sizes the board and UI areas to the
 * device and the ad banner, listens to the board's events, and answers them by updating score and
 * item text, showing hints, popups and ads, and saving progress. Initialize must run before
 * UpdateLayout and before board creation, because both read the scale values it computes. A game
 * moves through board states reported to OnChangeState: INITIALIZED loads the city or starts the
 * tutorial, OPEN slides the HUD in, STABLE updates and saves, and GAMEOVER offers a continue, the
 * shop or the end sequence. Progress lives in PlayerPrefs under SAVED_BOARD and SAVED_PLAYDATA,
 * which Save writes, Load reads and Record deletes when a game ends.
 */
using System;
using System.Collections;
using Alpha;
using PriveLio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages all events which occur in the game.
/// These events are originated from other objects such as a piece.
/// </summary>
[RequireComponent(typeof(Canvas), typeof(CanvasScaler))]
public class UIManager : MonoBehaviour, IUIManager
{
    public enum STATE
    {
        UNKNOWN,
        READY,
        OPEN,
        STABLE,
        GAMEOVER,
        CLOSE,
    }
    
    [SerializeField]
    private Camera captureCamera;

    [SerializeField]
    private City city;

    [SerializeField]
    private Board board;

    /// <summary>
    ///     게임 오버 그래픽 오브젝트.
    /// </summary>
    [SerializeField]
    private GameObject gameover;

    [SerializeField]
    private GameObject tapToContinue;

    /// <summary>
    ///     광고 티켓을 감지했을 때 표시하는 풍선 그래픽 오브젝트.
    /// </summary>
    [SerializeField]
    private GameObject balloon;

    [SerializeField]
    private GameObject loading;

    /// <summary>
    ///     UI 그룹을 포함하는 전체 UI영역.
    /// </summary>
    [SerializeField]
    private RectTransform uiArea;
    
    /// <summary>
    ///     게임보드를 포함하는 배경을 포함하는 영역.
    /// </summary>
    [SerializeField]
    private RectTransform boardArea;

    /// <summary>
    ///     규모와 점수를 표시하는 UI 그룹.
    /// </summary>
    [SerializeField]
    private RectTransform topUI;

    /// <summary>
    ///     아이템과 Store 버튼을 가진 UI 그룹.
    /// </summary>
    [SerializeField]
    private RectTransform leftUIGroup;

    /// <summary>
    ///     스토어 버튼.
    /// </summary>
    [SerializeField]
    private Button itemButton;

    [SerializeField]
    private Button contactButton;

    /// <summary>
    ///     환경설정 버튼.
    /// </summary>
    [SerializeField]
    private Button settingButton;

    /// <summary>
    ///     게임 로고 이미지.
    /// </summary>
    [SerializeField]
    private Image logo;

    /// <summary>
    ///     게임 로고 라인 이미지.
    /// </summary>
    [SerializeField]
    private Image logoLine;

    /// <summary>
    ///     아이템 수량 텍스트.
    /// </summary>
    [SerializeField]
    private Text itemText;

    /// <summary>
    ///     점수 텍스트.
    /// </summary>
    [SerializeField]
    private Text scoreText;

    /// <summary>
    ///     합체한 횟수 텍스트.
    /// </summary>
    [SerializeField]
    private Text mergeText;

    /// <summary>
    ///     획득한 아이템 수량 텍스트.
    /// </summary>
    [SerializeField]
    private Text itemGainText;

    /// <summary>
    ///     도시 규모 관련 UI 그룹.
    /// </summary>
    [SerializeField]
    private CityProgress progress;

    /// <summary>
    ///     도우미 이미지.
    /// </summary>
    [SerializeField]
    private HelpMessage help;

    [SerializeField]
    private TouchScreen touchScreen;

    /// <summary>
    ///     상점 팝업.
    /// </summary>
    [SerializeField]
    private ShopPopup shopPopup;

    [SerializeField]
    private ExitPopup exitPopup;

    [SerializeField]
    private InducePopup inducePopup;

    [SerializeField]
    private ConfirmPopup confirmPopup;

    /// <summary>
    ///     환경설정 팝업.
    /// </summary>
    [SerializeField]
    private SettingPopup settingPopup;

    /// <summary>
    ///     게임 재시작 확인 팝업.
    /// </summary>
    [SerializeField]
    private RestartPopup restartPopup;

    [SerializeField]
    private RankingPopup rankingPopup;

    [SerializeField]
    private ContinuePopup continuePopup;
    
    [SerializeField]
    private CommonPopup ratePopup;
    
    [SerializeField]
    private CommonPopup feedbackPopup;
    
    [SerializeField]
    private CommonPopup havingFunPopup;

    /// <summary>
    ///     랭킹보드에 기록된 순위
    /// </summary>
    private int rank;

    /// <summary>
    ///     틀립, 힌트가 이미 출력된 메시지에 해당하는 비트 플래그.
    /// </summary>
    private int messageFlags;

    /// <summary>
    /// Merge count restored by Load. FlyAD only offers the balloon once the board's merge count
    /// passes it, so milestones already reached in a saved game are not offered again on reload.
    /// Clear resets it to 0.
    /// </summary>
    private int savedMergeCount;

    /// <summary>
    /// Score currently shown on screen. UpdateUI tweens it toward board.Score so the text counts up
    /// instead of jumping.
    /// </summary>
    private int scoreForDisplay;

    /// <summary>
    /// Running total of positive item changes reported by the board. Clear starts it at 2, Save and
    /// Load keep it in the play data, and Record logs it.
    /// </summary>
    private int accumulationItemCount;

    /// <summary>
    /// Set when the player accepts the free continue. A later game over in the same game then skips
    /// that offer and goes to the shop prompt or the end sequence.
    /// </summary>
    private bool didContinue;

    /// <summary>
    /// Limits the having-fun survey to one showing per session. The PlayerPrefs SURVEY counter caps
    /// it across sessions.
    /// </summary>
    private bool didSurvey;

    /// <summary>
    /// Set by OnChangeItem when the wallet reports an adfree item. OnFinishTutorial turns it into
    /// the ADFREE preference.
    /// </summary>
    private bool adfreeRestored;

    private Canvas canvas;
    
    private CanvasScaler scaler;
    
    /// <summary>
    /// World bounds of boardArea, recomputed by UpdateLayout. The board rests at its center, and
    /// SlideUpBoard and SlideDownBoard offset from that center.
    /// </summary>
    private Bounds boardBounds;

    /// <summary>
    /// City position used while a game runs: above the board's top edge by half of the city's land
    /// extents in y.
    /// </summary>
    private Vector3 runningCityPos;

    /// <summary>
    /// On-screen anchored positions captured by Initialize. The Show methods tween back to these
    /// values.
    /// </summary>
    private Vector2 topUIAP;

    private Vector2 itemUIAP;

    private Vector2 contactButtonAP;

    private RectTransform itemUI;

    private RectTransform contactButtonRT;

    /// <summary>
    /// Set in Initialize. Width is the reference width, and height scales the canvas pixel height
    /// by the same factor. For example, reference 1080 on a 1440x3040 canvas gives 1080x2280.
    /// </summary>
    public static Vector2 ScreenSize { get; private set; }
    
    /// <summary>
    /// Banner height in canvas units, set by UpdateLayout; it is 0 when ad-free.
    /// </summary>
    public static float BannerHeight { get; private set; }
    
    public static bool IsWideDevice { get; private set; }

    public static float BoardScale { get; private set; }
    
    public static float BuildingScale { get; private set; }

    public Board.STATE State { get { return board.State; } }

    public int ItemCount { get { return board.ItemCount; } }

    /// <summary>
    /// Weight of purchases in this game. OnBuyItem adds 1, 2 or 4 for the 5, 15 and 30 item packs.
    /// At a game over after a used continue, a value below 7 leads to the shop prompt.
    /// </summary>
    public int Basket { get; private set; }

    private void Awake()
    {
        canvas = GetComponent<Canvas>();
        scaler = GetComponent<CanvasScaler>();
        contactButtonRT = contactButton.GetComponent<RectTransform>();
        itemUI = itemButton.GetComponent<RectTransform>();

        Platform.Init();
        Fabric.Runtime.Fabric.Initialize();

        // Wallet item changes feed OnChangeItem, which only watches for a restored adfree item.
        Wallet.itemChangedCallback += OnChangeItem;
    }

    private void Start()
    {
        // Ads start only when the ADFREE preference is not 1. Both a NO_ADS purchase and
        // OnFinishTutorial set that preference.
        if (PlayerPrefs.GetInt("ADFREE") != 1)
        {
            PriveLio.Context.AdManager.Run(273);
        }

        // Order matters here. Initialize computes ScreenSize and BoardScale, UpdateLayout uses
        // them to place the areas, and boardSize below uses BoardScale.
        Initialize();
        UpdateLayout();

        // Square board side = camera world width (orthographic size × 2 × aspect) × BoardScale ×
        // 0.95. For example, size 5, aspect 0.5625 and scale 1 give 5.625 × 0.95 ≈ 5.34.
        Vector2 boardSize = Vector2.one * (canvas.worldCamera.orthographicSize * 2) * canvas.worldCamera.aspect * BoardScale * 0.95f;
        
        board.CreateBoard(boardSize, new Alpha.Size(5, 5));

        MergeCityAlarm.Register();
        Handheld.StopActivityIndicator();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }

        if (Input.GetKeyUp(KeyCode.Space))
        {
            board.IncreaseItem(1);
            UpdateUI();
        }
    }

    private void OnEnable()
    {
        // OnDisable removes each board event subscribed here with the same handler, so a disabled
        // manager receives no board callbacks.
        board.onChangeState += OnChangeState;
        board.onClickSingleCell += OnClickSingleCell;
        board.onClickLinkedE += OnClickLinkedE;
        board.onMerge += OnMerge;
        board.onUpgradeCell += OnUpgradeCell;
        board.onResume += OnResume;
        board.onChangeTutorialStep += OnChangeTutorialStep;
        board.onFinishTutorial += OnFinishTutorial;
        board.onChangeItemCount += OnChangeItemCount;
    }

    private void OnDisable()
    {
        board.onChangeState -= OnChangeState;
        board.onClickSingleCell -= OnClickSingleCell;
        board.onClickLinkedE -= OnClickLinkedE;
        board.onMerge -= OnMerge;
        board.onUpgradeCell -= OnUpgradeCell;
        board.onResume -= OnResume;
        board.onChangeTutorialStep -= OnChangeTutorialStep;
        board.onFinishTutorial -= OnFinishTutorial;
        board.onChangeItemCount -= OnChangeItemCount;
    }
    
    /// <summary>
    ///     게임을 준비하고 시작한다.
    /// </summary>
    public void OnTouchScreen()
    {
        // Clear resets the per-game counters, the city and the board before Open. StartGame runs
        // only from the board's open callback.
        Clear();
        board.Open(() =>
        {
            board.StartGame();
        });
        
        Alpha.APSound.PlayBGM("bgm", 1f, true);
    }

    public void OnClickContact()
    {
        SendFeedback();
    }
    
    /// <summary>
    ///     환경설정 팝업을 띄운다.
    /// </summary>
    public void OnClickSetting()
    {
        if (board.IsTutorialMode)
        {
            return;
        }
        
        // Settings open only in INITIALIZED, READY or STABLE. Only STABLE is paused, and
        // OnCloseSettingPopup resumes the board only if it is in PAUSE.
        if (board.State != Board.STATE.INITIALIZED && board.State != Board.STATE.READY && board.State != Board.STATE.STABLE)
        {
            return;
        }

        if (board.State == Board.STATE.STABLE)
        {
            board.Pause();
        }
        
        // Hides the canvas, city and board while the popup is up; the close handler shows them
        // again.
        ShowGame(false);
        settingPopup.Show(this, OnCloseSettingPopup);
        
        Alpha.APSound.Play("button");
    }

    /// <summary>
    ///     상점을 띄운다.
    /// </summary>
    public void OnClickItem()
    {
        if (board.IsTutorialMode)
        {
            return;
        }
        
        if (board.State != Board.STATE.STABLE)
        {
            return;
        }

        // With items in hand, the button shows a hint instead of opening the shop. Flag -1 means
        // the hint is never suppressed. The shop only opens at zero items.
        if (board.ItemCount > 0)
        {
            Help(-1, GameData.ItemMessage);
        }
        else
        {
            board.Pause();
            ShowGame(false);
            shopPopup.Show(this, () =>
            {
                ShowGame(true);
                board.Resume();
            });
        }

        Alpha.APSound.Play("button");
    }
    
    public void OnClickContinue()
    {
        ShowGame(false);
        ResetUI();
        
        // After the ranking popup closes, the finished board is cleared and the title state
        // returns: first the logo, then the contact button after the logo sequence.
        rankingPopup.Show(rank, () =>
        {
            board.Clear();
            gameover.SetActive(false);
            tapToContinue.SetActive(false);

            ShowGame(true);
            ShowLogo(() =>
            {
                ShowContactButton(0.5f);
            });
        });
    }

    public void OnClickBalloon()
    {
        // The video callback removes the balloon and grants one item only when complete is true.
        // The loading overlay is hidden either way.
        if (PriveLio.Context.AdManager.IsPossibleToShowVideo())
        {
            loading.SetActive(true);
            PriveLio.Context.AdManager.ShowVideo("fly", (bool complete) =>
            {
                if (complete)
                {
                    balloon.SetActive(false);
                    board.IncreaseItem(1);
                    UpdateUI(true);
                }

                loading.SetActive(false);
            }, 0);
        }
    }

    /// <summary>
    /// Each pack adds items and Basket weight and saves immediately. NO_ADS stores ADFREE, stops
    /// ads and re-runs UpdateLayout so BannerHeight drops to 0.
    /// </summary>
    public void OnBuyItem(ShopPopup.ITEM item)
    {
        switch (item)
        {
            case ShopPopup.ITEM.ITEM_5:
                Basket += 1;
                board.IncreaseItem(5);
                Save();
                break;

            case ShopPopup.ITEM.ITEM_15:
                Basket += 2;
                board.IncreaseItem(15);
                Save();
                break;

            case ShopPopup.ITEM.ITEM_30:
                Basket += 4;
                board.IncreaseItem(30);
                Save();
                break;
            
            case ShopPopup.ITEM.NO_ADS:
                PlayerPrefs.SetInt("ADFREE", 1);
                PlayerPrefs.Save();
                PriveLio.Context.AdManager.Stop();
                UpdateLayout();
                break;
        }
        
        UpdateUI(true);
    }

    private void OnCloseSettingPopup(SettingPopup.RESULT result)
    {
        ShowGame(true);
        
        // A confirmed restart clears and starts a new game directly, skipping Open. A declined
        // restart resumes the board.
        if (result == SettingPopup.RESULT.RESTART)
        {
            restartPopup.Show((confirm) =>
            {
                if (confirm)
                {
                    Clear();
                    board.StartGame();
                    Help(1, GameData.StartMessage);
                }
                else
                {
                    board.Resume();
                }
            });
        }
        else if (board.State == Board.STATE.PAUSE)
        {
            board.Resume();
        }
    }

    private void Initialize()
    {
        // Compares the camera aspect to the reference ratio: wider devices shrink the board and
        // narrower ones shrink buildings. With reference 1080x1920 (0.5625), aspect 0.75 gives
        // BoardScale 1 - 0.1875 = 0.8125, and aspect 0.4615 gives BuildingScale ≈ 0.899.
        float referenceRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
        
        ScreenSize = new Vector2(scaler.referenceResolution.x, canvas.pixelRect.height * (scaler.referenceResolution.x / canvas.pixelRect.width));
        
        if (canvas.worldCamera.aspect > referenceRatio)
        {
            IsWideDevice = true;
            BoardScale = 1f - (canvas.worldCamera.aspect - referenceRatio);
            BuildingScale = 1f;
        }
        else
        {
            IsWideDevice = false;
            BoardScale = 1f;
            BuildingScale = Mathf.Min(1f, 1f - (referenceRatio - canvas.worldCamera.aspect));
        }
        
        // Board area height equals reference width × BoardScale, so the board region stays square
        // in canvas units.
        boardArea.sizeDelta = new Vector2(0f, scaler.referenceResolution.x * BoardScale);
        
        // City scale follows aspect divided by the reference ratio, for example 0.75 / 0.5625 ≈
        // 1.33.
        city.transform.localScale = Vector3.one * (canvas.worldCamera.aspect / referenceRatio);

        // Home positions are stored before the groups move off screen, the top UI above and the
        // item UI to the left. ShowTopUI and ShowItemUI slide them back.
        topUIAP = topUI.anchoredPosition;
        itemUIAP = itemUI.anchoredPosition;
        topUI.anchoredPosition = Vector2.up * topUI.sizeDelta.y;
        itemUI.anchoredPosition = Vector2.left * leftUIGroup.sizeDelta.x;
        contactButtonAP = contactButtonRT.anchoredPosition;

        // The logo starts transparent with its line at zero width; ShowLogo animates both in.
        logo.color = new Color(1f, 1f, 1f, 0f);
        logoLine.rectTransform.localScale = new Vector2(0f, 1f);
        
        contactButton.interactable = false;
    }

    private void UpdateLayout()
    {
        // The banner's pixel height is converted to canvas units by ScreenSize.y / Screen.height.
        if (PlayerPrefs.GetInt("ADFREE") == 1)
        {
            BannerHeight = 0f;
        }
        else
        {
            BannerHeight = AdManager.GetBannerHeightInPixel() * (ScreenSize.y / Screen.height);
        }
        
        // Stacks the layout from the bottom: the board area sits on the banner, and the UI area
        // fills from the board's top to the screen top. For example, screen 1920, banner 150 and
        // board 1080 put the UI area at 1230 with height 690.
        boardArea.anchoredPosition = new Vector2(0f, BannerHeight);
        
        uiArea.anchoredPosition = new Vector2(0f, boardArea.anchoredPosition.y + boardArea.sizeDelta.y);
        uiArea.sizeDelta = new Vector2(0f, ScreenSize.y - uiArea.anchoredPosition.y);

        boardBounds = boardArea.GetBounds();
        runningCityPos = boardBounds.center + Vector3.up * (boardBounds.extents.y + city.LandBounds.extents.y * 0.5f);

        // During play states the city sits above the board; in every other state it is centered on
        // the board.
        if (board.State == Board.STATE.STABLE || board.State == Board.STATE.PAUSE || board.State == Board.STATE.DROP || board.State == Board.STATE.MERGE)
        {
            city.transform.position = runningCityPos;
        }
        else
        {
            city.transform.position = boardBounds.center;
        }

        board.transform.position = boardBounds.center;
    }

    private void OnChangeState(Board.STATE state)
    {
        switch (state)
        {
            case Board.STATE.INITIALIZED: // 게임보드 초기화 완료.
                ResetUI();
                
                // A finished tutorial leads to loading the city, after which OnLoadCity restores
                // any saved board. Otherwise the tutorial starts.
                if (PlayerPrefs.HasKey("TUTORIAL_COMPLETE"))
                {
                    city.Load(OnLoadCity);
                }
                else
                {
                    board.StartTutorial();
                    Alpha.APSound.PlayBGM("intro", 1f, true);
                }
                break;

            case Board.STATE.READY: // 게임 시작 준비 완료(게임오버 이후 상태).
                ResetUI();
                EnableGameButtons(true);
                break;

            case Board.STATE.OPEN: // 게임보드 오픈 및 도시에 입장.
                HideLogo();
                HideContactButton(0.5f);
                // The city moves up over 0.8 s, then the item and top UI slide in over 0.5 s. The
                // start hint shows after the top UI lands.
                city.transform.DOMove(runningCityPos, 0.8f).OnComplete(() =>
                {
                    ShowItemUI(0.5f, null);
                    ShowTopUI(0.5f, () =>
                    {
                        Help(1, GameData.StartMessage);
                    });
                });
                break;

            case Board.STATE.MERGE: // 셀 합체 시도.
                break;

            case Board.STATE.DROP: // 합체 불가. 조각을 배치.
                break;

            case Board.STATE.STABLE: // 조각을 배치 했으나 공간 여유 있음.
                // Each settle updates the display and saves, so a game that is interrupted resumes
                // from the last stable board.
                UpdateUI();
                Save();
                
                // These hints use one-time bit flags, 2 for LandmarkableMessage and 4 for
                // CrisisMessage; see Help.
                if (board.HasLinkedBuildingE)
                {
                    Help(2, GameData.LandmarkableMessage);
                }
        
                if (board.LinkCount == 0)
                {
                    Help(4, GameData.CrisisMessage);
                }
        
                break;

            case Board.STATE.GAMEOVER: // 게임 종료.
                UpdateUI();
                EnableGameButtons(false);
                
                // The first game over offers the continue popup. Once a continue has been used,
                // Basket below 7 leads to the shop prompt, and otherwise the end sequence runs.
                if (didContinue)
                {
                    if (Basket < 7)
                    {
                        inducePopup.Show(OnCloseInducePopup);
                    }
                    else
                    {
                        StartCoroutine(CoGameOver());
                    }
                }
                else
                {
                    continuePopup.Show(OnCloseContinuePopup);
                }
                break;

            case Board.STATE.CLOSE: // 게임보드 닫힘.
                break;
        }
    }

    private void OnCloseInducePopup(bool result)
    {
        if (result)
        {
            ShowGame(false);
            // After the shop closes, any items let the game continue. With none, the prompt
            // reappears, looping until items are bought or the player declines.
            shopPopup.Show(this, () =>
            {
                ShowGame(true);
                
                if (board.ItemCount > 0)
                {
                    board.Continue();
                    EnableGameButtons(true);
                }
                else
                {
                    inducePopup.Show(OnCloseInducePopup);
                }
            });
        }
        else
        {
            StartCoroutine(CoGameOver());
        }
    }
    
    private void OnCloseContinuePopup(bool result)
    {
        if (result)
        {
            // Accepting the continue grants one item and sets didContinue, which Save also stores.
            didContinue = true;
            board.IncreaseItem(1);
            board.Continue();
            EnableGameButtons(true);
        }
        else
        {
            StartCoroutine(CoGameOver());
        }
    }

    private IEnumerator CoGameOver()
    {
        // Record runs first, so the capture, ranking and log use the final board before it is
        // closed and cleared.
        Record();
        Alpha.APSound.StopBGM("bgm", true);
        Alpha.APSound.Play("gameover");
        
        yield return new WaitForSeconds(2f);

        // Timeline: a 2 s pause, then the UI slides out, the board closes and the city returns to
        // center for the firework. The game over art appears after another 2 s, and 3 s later
        // either the survey or tap-to-continue shows.
        HideTopUI(0.5f, null);
        HideItemUI(0.5f, () =>
        {
            board.Close(() =>
            {
                city.transform.DOMove(boardBounds.center, 0.8f).OnComplete(() =>
                {
                    city.StartFirework();
                });
            });
        });
        
        yield return new WaitForSeconds(2f);

        gameover.SetActive(true);

        yield return new WaitForSeconds(3f);

        if (Survey() == false)
        {
            tapToContinue.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true only when it shows the survey; in that case the follow-up popup shows
    /// tap-to-continue. It requires no survey yet this session, at least 100 merges, and fewer than
    /// 2 surveys stored in SURVEY.
    /// </summary>
    private bool Survey()
    {
        if (didSurvey)
        {
            return false;
        }
        
        if (board.MergeCount < 100)
        {
            return false;
        }
        
        if (PlayerPrefs.GetInt("SURVEY", 0) >= 2)
        {
            return false;
        }
        
        havingFunPopup.Show((bool result) =>
        {
            if (result)
            {
                ratePopup.Show((bool agree) =>
                {
                    if (agree)
                    {
                        PriveLio.Store.UncleBill.OpenStore(null, true);
                    }
                    
                    tapToContinue.SetActive(true);

                });
            }
            else
            {
                feedbackPopup.Show((bool agree) =>
                {
                    if (agree)
                    {
                        SendFeedback();
                    }
                    
                    tapToContinue.SetActive(true);
                });
            }

            didSurvey = true;
            // The counter is incremented after the first answer, so a player sees at most two
            // surveys across sessions.
            PlayerPrefs.SetInt("SURVEY", PlayerPrefs.GetInt("SURVEY") + 1);
            PlayerPrefs.Save();
        });

        return true;
    }

    /// <summary>
    ///     <see cref="Board"/>에서 단일 셀을 선택했을 때 실행되는 메소드.
    /// </summary>
    /// <param name="cell">선택한 셀</param>
    private void OnClickSingleCell(Cell cell)
    {
        // Destroying a cell costs one item; with no items the click is ignored.
        if (board.ItemCount <= 0)
        {
            return;
        }

        Confirm(GameData.DestroyMessage, cell, (result, focusedCell) =>
        {
            if (result)
            {
                // On confirm the board resumes, the cell returned by Defocus is destroyed, and one
                // item is spent.
                board.Resume();
                board.DestroyCell(focusedCell);
                board.IncreaseItem(-1);
                
                UpdateUI(true);
                
                Alpha.APSound.Play("destroy");
            }
        });
    }
    
    /// <summary>
    ///     <see cref="Board"/>에서 합체가능한 <see cref="Tile.TYPE.E"/>를 선택했을 때 실행되는 메소드.
    /// </summary>
    /// <param name="cell"></param>
    private void OnClickLinkedE(Cell cell)
    {
        Confirm(GameData.MergeLv10Message, cell, (result, focusedCell) =>
        {
            if (result)
            {
                board.Resume();
                board.Merge(focusedCell);
            }
        });
    }

    /// <summary>
    ///     완성된 합체 순서가 끝나자 마자 실행되는 메소드.
    /// </summary>
    /// <returns>추가 블록 배치 여부</returns>
    private bool OnMerge()
    {
        // Every completed merge advances progress and may raise the ad balloon. Each 100th merge
        // (100, 200, ...) grants a free item.
        progress.UpdateProgress(board.MergeCount);
        
        FlyAD();
        
        if (board.MergeCount % 100 == 0)
        {
            board.IncreaseItem(1);
            UpdateUI(true);
            Alpha.APSound.Play("merge_100");
            return true;
        }
        
        return false;
    }

    /// <summary>
    ///     등급이 어떤 셀이 업그레이드(합체)되었을 때 발생하는 이벤트.
    /// 특정 등급에 맞게 팁을 노출하거나 효과음을 출력한다.
    /// </summary>
    /// <param name="cell">업그레이드한 셀</param>
    private void OnUpgradeCell(Cell cell)
    {
        // Types E and F trigger one-time hints with flags 8 and 16.
        if (cell.Type == Tile.TYPE.E)
        {
            Help(8, GameData.MadeLv10Message);
            Alpha.APSound.Play("build_lv10");
        }
        else if (cell.Type == Tile.TYPE.F)
        {
            Help(16, GameData.LandmarkedMessage);
            Alpha.APSound.Play("landmark");
        }
    }

    private void OnResume()
    {
    }

    private void OnChangeTutorialStep(TutorialStep step)
    {
    }

    private void OnFinishTutorial()
    {
        // Shows the flag-32 hint and stores TUTORIAL_COMPLETE, so later launches load the city
        // instead of the tutorial.
        Help(32, GameData.TutorialEndMessage);
        PlayerPrefs.SetInt("TUTORIAL_COMPLETE", 1);
        PlayerPrefs.Save();
        
        Alpha.APSound.PlayBGM("bgm", 1f, true);

        // A restored adfree wallet item is applied once the tutorial ends: ads stop, ADFREE is
        // stored and the layout drops the banner space. Nothing happens if ADFREE is already 1.
        if (adfreeRestored)
        {
            if (PlayerPrefs.GetInt("ADFREE") == 1)
            {
                return;
            }
            
            PriveLio.Context.AdManager.Stop();
            PlayerPrefs.SetInt("ADFREE", 1);
            PlayerPrefs.Save();
            UpdateLayout();
        }
    }

    private void OnChangeItemCount(int amount)
    {
        // Only gains are counted and animated; negative amounts from spending are ignored here.
        if (amount > 0)
        {
            accumulationItemCount += amount;
            ShowItemGainEffect(amount);
        }
    }

    /// <summary>
    /// Shared by the destroy and merge prompts. It focuses the cell, lifts the board by the popup
    /// height so both stay visible, and locks the item UI and buttons. The first callback
    /// defocuses, slides the board back, and passes on the choice with the cell Defocus returns.
    /// The second callback resumes the board on decline and restores the item UI and buttons.
    /// </summary>
    private void Confirm(string message, Cell cell, Action<bool, Cell> onClick)
    {
        board.FocusCell(cell);

        SlideUpBoard(confirmPopup.RT, 0.5f);
            
        itemUI.gameObject.SetActive(false);
        EnableGameButtons(false);
        confirmPopup.Show(boardArea, message, result =>
        {
            Cell focusedCell = board.Defocus();
            SlideDownBoard(0.5f);

            if (onClick != null)
            {
                onClick(result, focusedCell);
            }
        }, result =>
        {
            if (result == false)
            {
                board.Resume();
            }
            
            itemUI.gameObject.SetActive(true);
            EnableGameButtons(true);
        });
        
        Alpha.APSound.Play("alert");
    }

    private void SlideUpBoard(RectTransform rt, float duration)
    {
        // The target y is the board center plus the popup's world height; SlideDownBoard returns
        // the board to the center.
        Bounds bounds = rt.GetBounds();
        
        board.transform.DOMoveY(boardBounds.center.y + bounds.size.y, duration);
    }
    
    private void SlideDownBoard(float duration)
    {
        board.transform.DOMoveY(boardBounds.center.y, duration);
    }

    private void OnLoadCity()
    {
        // A saved board means a game in progress, so it is restored and the play music starts.
        // Otherwise the title logo appears, and the contact button is enabled after it.
        if (PlayerPrefs.HasKey("SAVED_BOARD"))
        {
            Load();
            Alpha.APSound.PlayBGM("bgm", 1f, true);
            Alpha.APSound.PlayBGM("intro", 0.7f, true);
        }
        else
        {
            ShowLogo(() =>
            {
                contactButton.interactable = true;
            });
            
            Alpha.APSound.PlayBGM("intro", 1f, true);
        }
    }

    private void ShowTopUI(float duration, Action onComplete)
    {
        // A duration of 0 snaps to the home position without a tween.
        if (duration > 0f)
        {
            topUI.DOAnchorPosY(topUIAP.y, duration).SetEase(Ease.OutBack).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        else
        {
            topUI.anchoredPosition = topUIAP;
        }
    }
    
    private void HideTopUI(float duration, Action onComplete)
    {
        if (duration > 0f)
        {
            // Hiding moves the group up by its own height, the same off-screen spot Initialize
            // uses.
            topUI.DOAnchorPosY(topUI.sizeDelta.y, duration).SetEase(Ease.InBack).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        else
        {
            topUI.anchoredPosition = Vector2.up * topUI.sizeDelta.y;
            
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
    
    private void ShowItemUI(float duration, Action onComplete)
    {
        if (duration > 0f)
        {
            itemUI.DOAnchorPosX(itemUIAP.x, duration).SetEase(Ease.OutBack).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        else
        {
            itemUI.anchoredPosition = itemUIAP;
            
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
    
    private void HideItemUI(float duration, Action onComplete)
    {
        if (duration > 0f)
        {
            // Slides left by the width of leftUIGroup, matching the start position set in
            // Initialize.
            itemUI.DOAnchorPosX(leftUIGroup.sizeDelta.x * -1f, duration).SetEase(Ease.InBack).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        else
        {
            itemUI.anchoredPosition = Vector2.left * leftUIGroup.sizeDelta.x;
            
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    private void ShowContactButton(float duration)
    {
        // The button is disabled while it tweens in and enabled once it arrives.
        contactButton.interactable = false;
        contactButtonRT.DOAnchorPos(contactButtonAP, duration).SetEase(Ease.OutBack).OnComplete(() =>
        {
            contactButton.interactable = true;
        });
    }

    private void HideContactButton(float duration)
    {
        contactButton.interactable = true;
        contactButtonRT.DOAnchorPos(new Vector2(contactButtonAP.x, contactButtonRT.sizeDelta.y), duration).SetEase(Ease.InBack);
    }

    private void ShowLogo(Action onComplete)
    {
        logo.gameObject.SetActive(true);
        // Reset here so the fade and the line scale run again each time the logo is shown.
        logo.color = new Color(1f, 1f, 1f, 0f);
        logoLine.rectTransform.localScale = new Vector2(0f, 1f);
        
        Sequence sequence = DOTween.Sequence();
        // Fades in over 0.5 s, then the line grows over 0.5 s. touchScreen appears only after both
        // finish.
        sequence.Append(logo.DOColor(Color.white, 0.5f).SetEase(Ease.InQuad));
        sequence.Append(logoLine.rectTransform.DOScaleX(1f, 0.5f).SetEase(Ease.InQuad));
        sequence.OnComplete(() =>
        {
            touchScreen.Show();

            if (onComplete != null)
            {
                onComplete();
            }
        });
        
        // The early return only skips the interstitial; the logo sequence above is already
        // running.
        if (PlayerPrefs.GetInt("ADFREE") == 1)
        {
            return;
        }

        if (PriveLio.Context.AdManager.IsPossibleToShowInterstitial("main", assignnedOnly: true))
        {
            loading.SetActive(true);
            PriveLio.Context.AdManager.ShowInterstitial("main", assignnedOnly: true
                , onFinished: (success) =>
                {
                    loading.SetActive(false);
                });
        }
    }

    private void HideLogo()
    {
        logo.gameObject.SetActive(false);
        touchScreen.Hide();
    }

    private void ResetUI()
    {
        scoreText.text = "0";
        mergeText.text = "0";
        itemText.text = "0";
        // Text width is 20 units per character at height 35, so "15" gives 40 x 35.
        itemText.rectTransform.sizeDelta = new Vector2(itemText.text.Length * 20f, 35f);
        progress.ResetProgress(0);
    }

    /// <summary>
    ///     게임판 배치에 따른 UI 반영.
    /// </summary>
    private void UpdateUI(bool immediately = false)
    {
        // Immediate mode sets the score at once without updating the city. The default path
        // updates the city and tweens the score over 0.5 s.
        if (immediately)
        {
            scoreForDisplay = board.Score;
            // The "0,0" format adds group separators, so 1234567 shows as 1,234,567.
            scoreText.text = scoreForDisplay.ToString("0,0");
        }
        else
        {
            city.UpdateCity(board.MergeCount);

            // Killing the tween by the text's instance id stops any earlier count-up, so quick
            // successive updates do not fight over scoreForDisplay.
            DOTween.Kill(scoreText.GetInstanceID());
            DOTween.To(() => scoreForDisplay, (x) =>
            {
                scoreForDisplay = x;
            }, board.Score, 0.5f).OnUpdate(() =>
            {
                scoreText.text = scoreForDisplay.ToString("0,0");
            })
                .SetId(scoreText.GetInstanceID());
        }
        
        mergeText.text = board.MergeCount.ToString();
        itemText.text = string.Format("{0}", board.ItemCount);
        itemText.rectTransform.sizeDelta = new Vector2(itemText.text.Length * 20f, 35f);
    }

    private void Save()
    {
        city.Save(false);
        BuildingRecord.Save(false);
        
        PlayerPrefs.SetString("SAVED_BOARD", board.Serialize());
        // Play data is one string of Basket, the continue flag and the item total joined by '|',
        // for example "3|1|12". It is encrypted before storing, and Load splits it in the same
        // order.
        PlayerPrefs.SetString("SAVED_PLAYDATA", Alpha.APCryptography.Encrypt(string.Format("{0}|{1}|{2}", Basket, didContinue ? "1" : "0", accumulationItemCount)));
        PlayerPrefs.Save();
    }

    private void Load()
    {
        board.Deserialize(PlayerPrefs.GetString("SAVED_BOARD"));
        // Remembered so FlyAD ignores merges made before this load.
        savedMergeCount = board.MergeCount;

        scoreText.text = board.Score.ToString();
        mergeText.text = board.MergeCount.ToString();
        itemText.text = string.Format("{0}", board.ItemCount);
        
        progress.ResetProgress(board.MergeCount);

        // Without stored play data, the basket and the continue flag start fresh.
        if (PlayerPrefs.HasKey("SAVED_PLAYDATA"))
        {
            string encoded = PlayerPrefs.GetString("SAVED_PLAYDATA");
            string decrypt = Alpha.APCryptography.Decrypt(encoded);
            string[] chunk = decrypt.Split('|');
            Basket = int.Parse(chunk[0]);
            didContinue = chunk[1] == "1";
            accumulationItemCount = int.Parse(chunk[2]);
        }
        else
        {
            Basket = 0;
            didContinue = false;
        }
    }
    
    private void Record()
    {
        Capture(board.Score.ToString());
        // Ranking.Add returns the rank that the ranking popup shows later. The saved keys are then
        // deleted so the next launch does not resume the finished game.
        rank = Ranking.Add(board.Score, board.MergeCount);
        DWATTHelper.logEvent("clear", new object[] {board.StartSeed, board.MergeCount, board.Score, city.MaxGrade, accumulationItemCount});

        PlayerPrefs.DeleteKey("SAVED_BOARD");
        PlayerPrefs.DeleteKey("SAVED_PLAYDATA");
        PlayerPrefs.Save();
    }

    private void EnableGameButtons(bool enable)
    {
        itemButton.interactable = enable;
        settingButton.interactable = enable;
    }

    private void ShowGame(bool visible)
    {
        // OnEscape checks the canvas's enabled flag to ignore Escape while this method has hidden
        // the game.
        canvas.enabled = visible;
        city.gameObject.SetActive(visible);
        board.gameObject.SetActive(visible);
    }

    private void Capture(string name)
    {
        string dir = Application.persistentDataPath + "/Capture";
        // The camera renders once into a screen-sized render texture. RenderTexture.active must
        // point to it for ReadPixels; afterwards both are reset and the temporary render texture
        // is destroyed.
        captureCamera.enabled = true;

        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        captureCamera.targetTexture = rt;
        captureCamera.Render();
        RenderTexture.active = rt;

        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
        tex.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        tex.Apply();

        captureCamera.targetTexture = null;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(rt);

        tex.Trim();

        byte[] bytes = tex.EncodeToPNG();
        UnityEngine.Object.Destroy(tex);

        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }

        // The file is named after the score, so a later game with the same score overwrites the
        // earlier image.
        System.IO.File.WriteAllBytes(dir + "/" + name + ".png", bytes);

        captureCamera.enabled = false;
    }

    private void FlyAD()
    {
        // No new balloon appears while one is showing, or for merges at or below the loaded count.
        // Milestones are merge 30, merge 75 and every multiple of 50 (50, 100, 150, ...), and only
        // when a video is available.
        if (balloon.activeSelf)
        {
            return;
        }
        
        if (board.MergeCount <= savedMergeCount)
        {
            return;
        }
        
        if (board.MergeCount == 30 || board.MergeCount == 75 || board.MergeCount % 50 == 0)
        {
            if (PriveLio.Context.AdManager.IsPossibleToShowVideo())
            {
                balloon.SetActive(true);
            }
        }
    }

    private void Help(int flag, string message)
    {
        if (board.IsTutorialMode)
        {
            return;
        }
        
        // Positive flags are one-time bits. With messageFlags at 3, Help(2) returns early, while
        // Help(4) raises it to 7 and shows the message. Non-positive flags always show. Clear sets
        // messageFlags back to 0.
        if (flag > 0)
        {
            if ((messageFlags & flag) == flag)
            {
                return;
            }
            
            messageFlags += flag;
        }
        
        help.ShowMessage(message);
    }

    private void OnEscape()
    {
        // Escape is ignored while the game is hidden, while any listed popup is open, or while
        // game buttons are disabled, as at game over and during confirm prompts.
        if (canvas.enabled == false)
        {
            return;
        }

        if (shopPopup.gameObject.activeSelf)
        {
            return;
        }
        
        if (exitPopup.gameObject.activeSelf)
        {
            return;
        }
        
        if (inducePopup.gameObject.activeSelf)
        {
            return;
        }

        if (restartPopup.gameObject.activeSelf)
        {
            return;
        }
        
        if (continuePopup.gameObject.activeSelf)
        {
            return;
        }

        if (settingButton.interactable == false)
        {
            return;
        }

        // Only a STABLE board is paused. The close handler resumes only a paused board, then quits
        // on confirm.
        if (board.State == Board.STATE.STABLE)
        {
            board.Pause();
        }
        
        exitPopup.Show(confirm =>
        {
            if (board.State == Board.STATE.PAUSE)
            {
                board.Resume();
            }
            
            if (confirm)
            {
                PriveLio.NativeInterface.ApplicationQuit();
            }
        });
    }

    private void Clear()
    {
        // Resets the per-game state. accumulationItemCount starts at 2 rather than 0, and the play
        // counter increments on every call.
        rank = -1;
        Basket = 0;
        messageFlags = 0;
        savedMergeCount = 0;
        didContinue = false;
        accumulationItemCount = 2;
        Statistics.TotalPlayCount++;
        
        city.Clear();
        board.Clear();
    }

    private void ShowItemGainEffect(int amount)
    {
        Color clear = new Color(1f, 1f, 1f, 0f);
            
        // A new gain cancels the previous animation and restarts it from the origin.
        DOTween.Kill(itemGainText.GetInstanceID());
        itemGainText.rectTransform.anchoredPosition = Vector2.zero;
        itemGainText.color = clear;
        itemGainText.text = string.Format("+{0}", amount);
        itemGainText.gameObject.SetActive(true);
            
        Sequence sequence = DOTween.Sequence().SetId(itemGainText.GetInstanceID());
        // The text rises 50 units over 1 s, fades in during the first 0.3 s and out over the
        // remaining 0.7 s, then deactivates.
        sequence.Append(itemGainText.rectTransform.DOAnchorPosY(50f, 1f));
        sequence.Insert(0f, itemGainText.DOColor(Color.white, 0.3f));
        sequence.Insert(0.3f, itemGainText.DOColor(clear, 0.7f).SetEase(Ease.InQuad));

        sequence.OnComplete(() =>
        {
            itemGainText.gameObject.SetActive(false);
        });
        
        Alpha.APSound.Play("item");
    }

    private void SendFeedback()
    {
        string adid = Profile.ADID;
        string bundleVersion = NativeInterface.GetBundleVersion();
        string deviceOS = Application.platform.ToString();
        // Spaces are stripped from the app id before it goes into the query string along with the
        // ad id, version and platform.
        string appId = PriveLio.Context.BMPlatform.appID.Replace(" ", string.Empty);
        string address = string.Format("http://help.privelio.com/faq/?adid={0}&appid={1}&app_version={2}&os={3}", adid, appId, bundleVersion, deviceOS);
        
        Platform.SetRecoverPoint("support");
        Application.OpenURL(address);
    }
    
    private void OnChangeItem(InventoryItem item, int count)
    {
        if (item.id == "adfree" && count > 0)
        {
            adfreeRestored = true;
        }
    }
}
