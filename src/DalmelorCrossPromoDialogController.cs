/*
 * Runs a cross-promotion carousel dialog that shows ready promos from the promo library as
 * swipeable pages, with separate portrait and landscape UI trees. PrepareToShow resets listeners
 * and enters loading mode, and each Update then calls ReloadUIIfRequired. That method retries
 * ConstructDialogOnTheFly every few frames while nothing is loaded, and rebuilds at once on an
 * orientation change. A build decodes promos into the static _activeLoadedPromos list, creates
 * page objects and selection dots, and selects a start page. Arrow buttons and DragMe swipes move
 * the selection through CurrentPromoTracker, whose animated x offset is applied to every page each
 * frame. Clicks are gated by a static flag that drags clear.
 */
#region

using System;
using System.Collections.Generic;
using LORVIVIO.Backgammon.Controller.Dialog;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Dalmelor;

#endregion

public class DalmelorCrossPromoDialogController : DialogController
{
    [NonSerialized] private const float AdImageSizeOnScreenInLandscapeMode = 810f;

    [NonSerialized] private const float AdImageSizeOnScreenInPortraitMode = 493f;

    /// <summary>
    /// Read only when a build finishes: the carousel moves to the loaded promo whose id matches
    /// this one, or to the first promo when it is null or not found.
    /// </summary>
    [NonSerialized] public static PromoResult NullableTopPromoToShowOnStart = null;

    /// <summary>
    /// Static, so every instance shares it. Entries keep the library's order, minus any that fail
    /// to decode, and each entry's starting XPositionForAnimation is minus its index times the page
    /// width.
    /// </summary>
    [NonSerialized] private static List<UIPromo> _activeLoadedPromos = new List<UIPromo>();

    /// <summary>
    /// Gate for OnPromoOrHomepageClick. A build sets it false while it runs and true when it ends;
    /// DragMe sets it false during a drag and for a few frames after one.
    /// </summary>
    [NonSerialized] private static bool _canLogAndPerformViewAndClickEvents = false;

    /// <summary>
    /// Holds the last reported orientation that was one of the four fixed ones, so values such as
    /// Unknown or auto-rotation fall back to it. It starts as Portrait.
    /// </summary>
    [NonSerialized] private static ScreenOrientation _lastLegitOrientation = ScreenOrientation.Portrait;

    /// <summary>
    /// Frame countdown that ReloadUIIfRequired decrements while no promo is loaded; a build runs
    /// when it reaches zero.
    /// </summary>
    [NonSerialized] private static int _framesToStartLoading = 0;

    [SerializeField] private GameObject PortraitRoot;

    [SerializeField] private GameObject LandscapeRoot;

    [SerializeField] private RectMask2D PortraitRectMask;

    [SerializeField] private RectMask2D LandscapeRectMask;

    [SerializeField] private Text TitleTextPortrait;

    [SerializeField] private Text TitleTextLandscape;

    [SerializeField] private Text TextLoadingPortrait;

    [SerializeField] private Text TextLoadingLandscape;

    [SerializeField] private GameObject LoadingBackgroundPortrait;

    [SerializeField] private GameObject LoadingBackgroundLandscape;

    [SerializeField] private Button ButtonAdClickLandscape;

    [SerializeField] private Button ButtonAdClickPortrait;

    [SerializeField] private Button ButtonLandscapeArrowLeftClick;

    [SerializeField] private Button ButtonLandscapeArrowRightClick;

    [SerializeField] private Button ButtonPortraitArrowLeftClick;

    [SerializeField] private Button ButtonPortraitArrowRightClick;

    [SerializeField] private GameObject HomepagePanelPortrait;

    [SerializeField] private GameObject HomepagePanelLandscape;

    [SerializeField] private Text HomepageTextPortrait;

    [SerializeField] private Text HomepageTextLandscape;

    [SerializeField] private Font BackendAndHomeageButtonTextFont;

    [SerializeField] private Sprite DotSelected;

    [SerializeField] private Sprite DotUnselected;

    [SerializeField] private Sprite PlayButtonForPromo;

    [SerializeField] private float BackendTextOutlineSize = 2f;

    [SerializeField] private GameObject OverlayLandscape;

    [SerializeField] private GameObject OverlayPortrait;

    [SerializeField] private Button ButtonCloseLandscape;

    [SerializeField] private Button ButtonClosePortrait;

    [NonSerialized] private GameObject _dotSelected;

    /// <summary>
    /// Orientation the current UI was built for. ReloadUIIfRequired compares it each frame with the
    /// live orientation to detect a switch.
    /// </summary>
    [NonSerialized] private bool _isInPortraitMode;

    /// <summary>
    /// One dot per loaded promo, in list order, so the dot at index i marks page i.
    /// </summary>
    [NonSerialized] private List<GameObject> _dotsUnselected = new List<GameObject>();

    /// <summary>
    /// Static and rebuilt on every build with the current page width, which resets its index to -1
    /// and its animation position to 0.
    /// </summary>
    [NonSerialized] private static CurrentPromoTracker _currentPromoTracker;

    [NonSerialized] private Touch _initialTouch;

    /// <summary>
    /// Per-instance reload delay in frames, copied into the static countdown by PrepareToShow and
    /// after each build.
    /// </summary>
    [NonSerialized] private int NumFramesToWaitBeforeLoadingStart;

    protected override void Awake()
    {
        // Set before base.Awake so the value is already in place if anything during the base call
        // reads it.
        NumFramesToWaitBeforeLoadingStart = 2;
        base.Awake();
    }

    public override void OnDialogStatePreExit(LORVIVIO.Backgammon.DialogState.BaseDialogState nextState, object data)
    {
        base.OnDialogStatePreExit(nextState, data);
        // Tears down page objects and textures when the dialog leaves, so they do not outlive it.
        DestroyLoadedPromos();
    }

    /// <summary>
    /// Listeners are cleared before being added, and DragMe is added once, so showing the dialog
    /// repeatedly does not register duplicate handlers.
    /// </summary>
    public void PrepareToShow()
    {
        // we can enable animations
        enabled = true;

        // With the value 2, ReloadUIIfRequired decrements to 1 on the first Update and to 0 on the
        // second, so the first build happens on the second frame.
        _framesToStartLoading = NumFramesToWaitBeforeLoadingStart;
        
        // Reset the visibility to false
        PortraitRoot.SetActive(false);
        LandscapeRoot.SetActive(false);

        string welcomeText = LORVIVIO.LORVIVIOLocalization.GetLocalizedText("Crosspromo.Title", "Check out other apps we made for you!");
        TitleTextPortrait.text = welcomeText;
        TitleTextLandscape.text = welcomeText;

        // Set button event listener
        ButtonAdClickLandscape.onClick.RemoveAllListeners();
        ButtonAdClickPortrait.onClick.RemoveAllListeners();
        ButtonAdClickLandscape.onClick.AddListener(OnPromoOrHomepageClick);
        ButtonAdClickPortrait.onClick.AddListener(OnPromoOrHomepageClick);

        // DragMe receives the drag events on the ad buttons and turns a horizontal swipe into a
        // page change. The null check keeps one instance per button.
        if (ButtonAdClickLandscape.GetComponent<DragMe>() == null)
        {
            ButtonAdClickLandscape.gameObject.AddComponent<DragMe>();
        }
        if (ButtonAdClickPortrait.GetComponent<DragMe>() == null)
        {
            ButtonAdClickPortrait.gameObject.AddComponent<DragMe>();
        }

        ButtonLandscapeArrowLeftClick.onClick.RemoveAllListeners();
        ButtonLandscapeArrowRightClick.onClick.RemoveAllListeners();
        ButtonPortraitArrowLeftClick.onClick.RemoveAllListeners();
        ButtonPortraitArrowRightClick.onClick.RemoveAllListeners();

        ButtonLandscapeArrowLeftClick.onClick.AddListener(OnArrowClickLeft);
        ButtonPortraitArrowLeftClick.onClick.AddListener(OnArrowClickLeft);
        ButtonLandscapeArrowRightClick.onClick.AddListener(OnArrowClickRight);
        ButtonPortraitArrowRightClick.onClick.AddListener(OnArrowClickRight);

        HomepageTextPortrait.font = HomepageTextLandscape.font = BackendAndHomeageButtonTextFont;
        HomepageTextPortrait.text = HomepageTextLandscape.text = LORVIVIO.LORVIVIOLocalization.GetLocalizedText("Crosspromo.Homepage", "Visit our homepage");

        ButtonCloseLandscape.onClick.RemoveAllListeners();
        ButtonClosePortrait.onClick.RemoveAllListeners();
        ButtonCloseLandscape.onClick.AddListener(OnCloseButtonClick);
        ButtonClosePortrait.onClick.AddListener(OnCloseButtonClick);

        // Turns off raycasting on the overlay images so UI raycasts do not stop at them. Each
        // overlay must carry an AtlasImage component, or the lookup yields null and the assignment
        // throws.
        DisableRaycastOnAtlasImage(OverlayLandscape);
        DisableRaycastOnAtlasImage(OverlayPortrait);

        // Emptying the list makes isAnyAdLoaded false, which is what makes ReloadUIIfRequired
        // start its countdown to a fresh build.
        DestroyLoadedPromos();
        
        // Loading mode shows the loading background for the current orientation only and hides
        // both homepage panels.
        setIsAnyAdLoadedModeOrLoadingMode(true);

        ValidateGridButtonOrder();
    }

    #region Setup UI

    private void OnCloseButtonClick()
    {
        DalmelorCrossPromoDialogState.Self.DialogStateManager.CloseCurrentDialogIfPresent(DalmelorCrossPromoDialogState.Self);
    }

    private void DisableRaycastOnAtlasImage(GameObject go)
    {
        LORVIVIO.UI.AtlasImage atlasImage = go.GetComponent<LORVIVIO.UI.AtlasImage>();
        atlasImage.raycastTarget = false;
    }

    #endregion

    #region DialogController Interface

    private void Start()
    {
        ValidateDialogOnStart();

        float dist = (transform.localScale - new Vector3(1, 1, 1)).sqrMagnitude;
    }

    /// <summary>
    /// Reload runs first so that a page set built this frame is positioned and drawn in the same
    /// frame. The dot update comes last so it sees the index after any rebuild.
    /// </summary>
    private void Update()
    {
        ReloadUIIfRequired();
        UpdateAndDrawPromos();

        updateSelectionDotPositionBasedOnSelection();
    }

    public override void OnDialogStateEnter(LORVIVIO.Backgammon.DialogState.BaseDialogState previousState, object data)
    {
        base.OnDialogStateEnter(previousState, data);
    }

    #endregion

    #region Misc


    /// <summary>
    /// Links the pages into a circular, doubly linked ring. For pages A, B and C: A.prev is C,
    /// A.next is B, and C.next is A. A single page links to itself on both sides, which
    /// CycleAndModifyPromoXPositionsIfNeeded checks for.
    /// </summary>
    private void SetupPromoLinkedList()
    {
        if (_activeLoadedPromos.Count > 0)
        {
            for (int i = 0; i < _activeLoadedPromos.Count; ++i)
            {
                UIPromo current = _activeLoadedPromos[i];
                UIPromo prev = null;
                UIPromo next = null;
                if (i == 0)
                {
                    prev = _activeLoadedPromos[_activeLoadedPromos.Count - 1];
                }
                else
                {
                    prev = _activeLoadedPromos[i - 1];
                }
                if (i + 1 >= _activeLoadedPromos.Count)
                {
                    next = _activeLoadedPromos[0];
                }
                else
                {
                    next = _activeLoadedPromos[i + 1];
                }

                current.NextPromo = next;
                current.PrevPromo = prev;
            }
        }
    }

    /// <summary>
    /// Advances the animation once per frame, then places each page at CurrentAnimationXPosition -
    /// XPositionForAnimation. With width 1040 and page i at -1040*i, selecting page 1 gives a
    /// target of -1040, so page 1 lands at 0 and page 0 at -1040, one width to the left.
    /// </summary>
    private void UpdateAndDrawPromos()
    {
        if (_currentPromoTracker != null)
        {
            _currentPromoTracker.Update();
            foreach (UIPromo promo in _activeLoadedPromos)
            {
                DrawPromoAtXOffset(promo);
            }
        }
    }

    /// <summary>
    /// Left means previous: next=false lowers the index and wraps from the first page to the last.
    /// </summary>
    private void OnArrowClickLeft()
    {
        if (_currentPromoTracker != null && _activeLoadedPromos != null && _activeLoadedPromos.Count > 0)
        {
            _currentPromoTracker.GoToNextPromoAndCycleIfNeeded(_activeLoadedPromos, false);
        }
    }

    private void OnArrowClickRight()
    {
        if (_currentPromoTracker != null && _activeLoadedPromos != null && _activeLoadedPromos.Count > 0)
        {
            _currentPromoTracker.GoToNextPromoAndCycleIfNeeded(_activeLoadedPromos, true);
        }
    }

    /// <summary>
    /// Only the local x changes here; y and z keep the vertical offset set when the page object was
    /// built.
    /// </summary>
    private void DrawPromoAtXOffset(UIPromo promoToDraw)
    {
        if (promoToDraw == null)
        {
            return;
        }
        if (promoToDraw.TextureOfPromoImageFromWeb == null)
        {
            return;
        }

        if (promoToDraw.UiPromoAdGameObject != null)
        {
            Vector3 currentPosition = promoToDraw.UiPromoAdGameObject.transform.localPosition;
            promoToDraw.UiPromoAdGameObject.transform.localPosition = new Vector3(_currentPromoTracker.CurrentAnimationXPosition - promoToDraw.XPositionForAnimation, currentPosition.y, currentPosition.z);
        }
    }

    /// <summary>
    /// Parsed by JsonUtility from the promo's orientation-specific button JSON. Rect is x, y, width
    /// and height in source image pixels, measured from the top-left with y pointing down; the
    /// colors are hex strings that HexToColor parses.
    /// </summary>
    [Serializable]
    private class ButtonData
    {
        [SerializeField]
        public float[] rect;

        [SerializeField]
        public string textColor;

        [SerializeField]
        public string buttonColor1;
    }

    /// <summary>
    /// One carousel page: the decoded texture, the button layout and colors, the ring links and the
    /// page GameObject. The constructor overwrites every property default.
    /// </summary>
    private class UIPromo
    {
        public UIPromo(float xPositionForAnimation, PromoResult promo, Rect buttonOnAdRect, Color buttonOnAdColor, string buttonOnAdText, Color buttonOnAdTextColor, Texture2D promoTextureFrombackend)
        {
            Promo = promo;
            ButtonOnAdRect = buttonOnAdRect;
            ButtonOnAdColor = buttonOnAdColor;
            ButtonOnAdText = buttonOnAdText;
            ButtonOnAdTextColor = buttonOnAdTextColor;
            TextureOfPromoImageFromWeb = promoTextureFrombackend;
            XPositionForAnimation = xPositionForAnimation;
        }

        /// <summary>
        /// This is the only property with a public setter, because
        /// CycleAndModifyPromoXPositionsIfNeeded moves a page ahead of the current one when the
        /// carousel wraps.
        /// </summary>
        public float XPositionForAnimation { get; set; }

        public PromoResult Promo { get; private set; }

        public Rect ButtonOnAdRect { get; private set; }

        public Color ButtonOnAdColor { get; private set; } = new Color(1f / 5f, 3f / 5f, 1f / 5f);

        public string ButtonOnAdText { get; private set; } = "PLAY GAME!";

        public Color ButtonOnAdTextColor { get; private set; } = new Color(1, 1, 1);

        public Texture2D TextureOfPromoImageFromWeb { get; private set; }

        public UIPromo NextPromo = null;

        public UIPromo PrevPromo = null;

        public GameObject UiPromoAdGameObject = null;
    }

    /// <summary>
    /// Holds the selected index and a horizontal animation value that eases toward the selected
    /// page's XPositionForAnimation. It has no Unity lifecycle, so the controller must call Update
    /// once per frame.
    /// </summary>
    private class CurrentPromoTracker
    {
        public int CurrentPromoIndex { get; private set; } = -1;
        private float _targetXPosition;

        public CurrentPromoTracker(float crossPromoImageWidthInPixels)
        {
            _crossPromoImageWidthInPixels = crossPromoImageWidthInPixels;
        }

        public float CurrentAnimationXPosition { get; private set; }

        public float _crossPromoImageWidthInPixels { get; private set; }

        /// <summary>
        /// Snaps when within 3 units. Otherwise it blends a fast step (distance*dt*5, capped at 60)
        /// and a slow step (distance*dt*10). The slow step's weight is (500-d)/400, clamped to
        /// 0..1. With dt 0.016: at d=1040 the step is 60; at d=300 it is 0.5*24+0.5*48=36; at d=10
        /// it is 1.6. Steps are never under 1 unit, so the motion always reaches the 3-unit snap.
        /// </summary>
        public void Update()
        {
            if (Mathf.Abs(_targetXPosition - CurrentAnimationXPosition) < 3)
            {
                CurrentAnimationXPosition = _targetXPosition;
            }
            else
            {
                float currentDeltaTime = Time.deltaTime;
                float difference = ((_targetXPosition - CurrentAnimationXPosition) * currentDeltaTime * 5);

                if (Mathf.Abs(difference) > 60f)
                {
                    difference = 60f * ((difference < 0f) ? -1f : (1f));
                }

                // Blend between fast and slow based off the distance away we are.
                float assymptoteMax = 500f, assymptoteMin = 100f;
                float distanceAway = Mathf.Abs(_targetXPosition - CurrentAnimationXPosition);
                float blendFactor1 = (distanceAway - assymptoteMax) / (assymptoteMin - assymptoteMax);
                blendFactor1 = (blendFactor1 > 1) ? 1 : blendFactor1;
                blendFactor1 = (blendFactor1 < 0) ? 0 : blendFactor1;
                float blendFactor2 = 1 - blendFactor1;
                float slowSmoothCase = ((_targetXPosition - CurrentAnimationXPosition) * currentDeltaTime * 10);
                difference = blendFactor2 * difference + blendFactor1 * slowSmoothCase;

                if (Mathf.Abs(difference) < 1f)
                {
                    difference = 1f * ((difference < 0f) ? -1f : (1f));
                }

                CurrentAnimationXPosition += difference;
            }
        }

        /// <summary>
        /// Wraps the index, aims at that page and logs an impression and a view on every call,
        /// including the initial selection. On an empty list no page is found, so the target and
        /// the logging are skipped.
        /// </summary>
        public void SetCurrentPromo(List<UIPromo> promos, int index, bool forceJumpToPositionWithoutAnimation)
        {
            CurrentPromoIndex = index;
            ComputeSafeWrappedPromoIndex(promos);
            UIPromo promo = GetPromoByIndex(promos, CurrentPromoIndex);
            if (promo != null)
            {
                _targetXPosition = promo.XPositionForAnimation;
            }
            if (forceJumpToPositionWithoutAnimation)
            {
                CurrentAnimationXPosition = _targetXPosition;
            }
            if (promo != null)
            {
                Salad.SaladAnalytics.Instance.GridPromos.LargeAdImpression(promo.Promo.marketId, promo.Promo.id);
                DalmelorPromoLib.LogPromoView(promo.Promo);
            }
        }

        public UIPromo GetCurrentPromo(List<UIPromo> promos)
        {
            return GetPromoByIndex(promos, CurrentPromoIndex);
        }

        /// <summary>
        /// Clamps an index past the end to 0 but passes a negative index through, so before the
        /// first selection it reports -1. An empty list reports 0 of 0.
        /// </summary>
        public SelectionState GetSelectionState(List<UIPromo> promos)
        {
            SelectionState result;
            if (promos.Count == 0)
            {
                result.currentSelectedIndex = 0;
                result.numItems = 0;
            }
            else
            {
                result.currentSelectedIndex = CurrentPromoIndex;
                if (CurrentPromoIndex >= promos.Count)
                {
                    result.currentSelectedIndex = 0;
                }
                result.numItems = promos.Count;
            }

            return result;
        }

        /// <summary>
        /// Input is dropped while the animation is more than 150 units from its target, so a new
        /// move cannot start until most of the current slide has played. The current page is
        /// captured before the index changes because the repositioning step needs the page being
        /// left.
        /// </summary>
        public void GoToNextPromoAndCycleIfNeeded(List<UIPromo> promos, bool next)
        {
            if (Mathf.Abs(CurrentAnimationXPosition - _targetXPosition) > 150f)
            {
                return;
            }

            UIPromo currentPromo = GetCurrentPromo(promos);

            if (next)
            {
                CurrentPromoIndex++;
            }
            else
            {
                CurrentPromoIndex--;
            }

            ComputeSafeWrappedPromoIndex(promos);
            CycleAndModifyPromoXPositionsIfNeeded(promos, currentPromo, next);
            SetCurrentPromo(promos, CurrentPromoIndex, false);
        }

        public UIPromo GetPromoByIndex(List<UIPromo> promos, int index)
        {
            if (index < 0 || index >= promos.Count)
            {
                return null;
            }

            return promos[index];
        }

        /// <summary>
        /// Wraps by a single step: with 3 pages, 3 becomes 0 and -1 becomes 2. The index can only
        /// move one step per call, so one wrap step is enough.
        /// </summary>
        private bool ComputeSafeWrappedPromoIndex(List<UIPromo> promos)
        {
            if (CurrentPromoIndex < 0)
            {
                CurrentPromoIndex = promos.Count - 1;
                return true;
            }
            else if (CurrentPromoIndex >= promos.Count)
            {
                CurrentPromoIndex = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Places the page being moved to exactly one width beyond the current one, so a wrap
        /// slides on instead of scrolling back across every page. With width 1040 and pages at 0,
        /// -1040 and -2080, going next from page 2 sets page 0 to -3120. The target becomes -3120,
        /// so page 0 enters from the right.
        /// </summary>
        private void CycleAndModifyPromoXPositionsIfNeeded(List<UIPromo> promos, UIPromo currentPromo, bool next)
        {
            if (promos.Count < 2 || currentPromo == null || currentPromo.NextPromo == currentPromo)
            {
                return;
            }

            if (next)
            {
                currentPromo.NextPromo.XPositionForAnimation = currentPromo.XPositionForAnimation - _crossPromoImageWidthInPixels;
            }
            else
            {
                currentPromo.PrevPromo.XPositionForAnimation = currentPromo.XPositionForAnimation + _crossPromoImageWidthInPixels;
            }
        }
    }

    /// <summary>
    /// Gives the page GameObject a back reference to its UIPromo.
    /// </summary>
    private class ComponentPromoInfo : MonoBehaviour
    {
        public UIPromo promoInfo;
    }

    /// <summary>
    /// Added to each ad button by PrepareToShow. It works on the controller's static list and
    /// tracker, so it acts on whichever page set is currently built.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class DragMe : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
    {
        private GameObject m_DraggingIcon;
        private RectTransform m_DraggingPlane;
        private bool _shouldEndDrag;
        private int _clickDisableFramecountdown;
        private const int _numFramesToDisableClicksFor = 3;
        private bool _wasDragPerformed;
        private float _startX;

        #region IBeginDragHandler implementation

        /// <summary>
        /// Records the starting x and clears _wasDragPerformed, so each gesture can change the page
        /// at most once. Clicks are also blocked from the start of the drag.
        /// </summary>
        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _startX = eventData.position.x;
            _wasDragPerformed = false;

            DalmelorCrossPromoDialogController._canLogAndPerformViewAndClickEvents = false;
        }

        #endregion

        #region IDragHandler implementation

        public void OnDrag(UnityEngine.EventSystems.PointerEventData data)
        {
            DalmelorCrossPromoDialogController._canLogAndPerformViewAndClickEvents = false;
            ProcessDrag(data);
        }

        private void SetDraggedPosition(UnityEngine.EventSystems.PointerEventData data)
        {
            DalmelorCrossPromoDialogController._canLogAndPerformViewAndClickEvents = false;
        }

        #endregion

        #region IEndDragHandler implementation

        /// <summary>
        /// Runs the threshold check one last time with the release position, then starts the
        /// countdown that keeps clicks blocked for a few frames after release.
        /// </summary>
        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            ProcessDrag(eventData);
            _clickDisableFramecountdown = _numFramesToDisableClicksFor;
        }

        /// <summary>
        /// Needs more than 30 screen pixels of horizontal travel. A leftward swipe (negative
        /// difference) moves to the next page and a rightward one to the previous page. Once a drag
        /// has triggered a move, later movement in the same gesture is ignored.
        /// </summary>
        private void ProcessDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            float differenceX = eventData.position.x - _startX;
            if (!_wasDragPerformed && Mathf.Abs(differenceX) > 30f && DalmelorCrossPromoDialogController._currentPromoTracker != null && DalmelorCrossPromoDialogController._activeLoadedPromos != null)
            {
                _wasDragPerformed = true;
                DalmelorCrossPromoDialogController._currentPromoTracker.GoToNextPromoAndCycleIfNeeded(DalmelorCrossPromoDialogController._activeLoadedPromos, differenceX < 0);
            }
        }

        #endregion

        /// <summary>
        /// Clicks stay blocked while the countdown runs. From 3 the values go 2, 1, 0, and clicks
        /// are re-enabled on the third Update after release.
        /// </summary>
        private void Update()
        {
            if (_clickDisableFramecountdown > 0)
            {
                --_clickDisableFramecountdown;
                DalmelorCrossPromoDialogController._canLogAndPerformViewAndClickEvents = false;
                if (_clickDisableFramecountdown == 0)
                {
                    DalmelorCrossPromoDialogController._canLogAndPerformViewAndClickEvents = true;
                }
            }
        }
    }

    public struct SelectionState
    {
        public int currentSelectedIndex;

        public int numItems;
    }

    #endregion

    /// <summary>
    /// Static, with a side effect: it records the reported orientation in _lastLegitOrientation
    /// when that orientation is one of the four fixed ones. It answers from that stored value, and
    /// compares screen height with width only when the stored value matches none of the four.
    /// </summary>
    public static bool GetIsInPortraitOrientationFlag()
    {
        bool _isInPortraitMode = false;

        // If the Unity orientation is true, then use it as the precedence. Otherwise use sizing.
        ScreenOrientation uo = Screen.orientation;
        if (uo == ScreenOrientation.Portrait || uo == ScreenOrientation.PortraitUpsideDown || uo == ScreenOrientation.LandscapeLeft || uo == ScreenOrientation.LandscapeRight)
        {
            _lastLegitOrientation = uo;
        }
        bool gotIt = false;
        if (_lastLegitOrientation != ScreenOrientation.Unknown)
        {
            if (_lastLegitOrientation == ScreenOrientation.LandscapeLeft || _lastLegitOrientation == ScreenOrientation.LandscapeRight)
            {
                gotIt = true;
                _isInPortraitMode = false;
            }
            else if (_lastLegitOrientation == ScreenOrientation.Portrait || _lastLegitOrientation == ScreenOrientation.PortraitUpsideDown)
            {
                gotIt = true;
                _isInPortraitMode = true;
            }
        }
        if (!gotIt)
        {
            _isInPortraitMode = (Screen.height > Screen.width);
            gotIt = true;
        }

        return _isInPortraitMode;
    }

    /// <summary>
    /// Exactly one of the two roots is active, matching the orientation the UI was built for.
    /// </summary>
    private void SetDialogVisiblityBasedOnOrientation()
    {
        PortraitRoot.SetActive(_isInPortraitMode);
        LandscapeRoot.SetActive(!_isInPortraitMode);
    }
   
    /// <summary>
    /// Returns null when the button JSON or the image bytes for the requested orientation are
    /// missing, when the JSON cannot be parsed, or when the image cannot be decoded. LoadImage
    /// replaces the 16×16 placeholder with the decoded size.
    /// </summary>
    private UIPromo CreateUIPromoFromDalmelorPromo(bool loadPortrait, PromoResult promo, float xPosition)
    {
        if (promo == null)
        {
            return null;
        }

        byte[] promoImageBytes = null;
        ButtonData b = null;

        // Only the layout for the requested orientation is read. Image bytes are taken only when
        // that orientation's JSON is present, and a parse exception is swallowed, leaving both
        // values unset.
        try
        {
            if (loadPortrait)
            {
                string json = promo.portraitButtonDataJson;
                if (json != null)
                {
                    b = JsonUtility.FromJson<ButtonData>(json);
                    promoImageBytes = promo.portraitImageBytes;
                }
            }
            else
            {
                string json = promo.landscapeButtonDataJson;
                if (json != null)
                {
                    b = JsonUtility.FromJson<ButtonData>(json);
                    promoImageBytes = promo.landscapeImageBytes;
                }
            }
        }
        catch (Exception)
        {
        }

        if (b == null || promoImageBytes == null)
        {
            return null;
        }

        // The localized play label replaces the UIPromo default text, and an empty string is used
        // if the lookup returns null.
        string playButtonText = LORVIVIO.LORVIVIOLocalization.GetLocalizedText("Crosspromo.Play", "Play");

        Texture2D texture = new Texture2D(16, 16);
        bool hasLoaded = false;
        // The flag is set when LoadImage reports failure or throws, which routes the promo into
        // invalidation below.
        try
        {
            // be safe here, LoadImage might fail if contents are not loaded so mark as invalid and move on
            if (promoImageBytes != null && texture.LoadImage(promoImageBytes) == false)
            {
                hasLoaded = true;
            }
        }
        catch (Exception)
        {
            hasLoaded = true;
        }

        // A failed decode invalidates the promo in the library, and it is not shown.
        if (hasLoaded)
        {
            DalmelorPromoLib.InvalidatePromo(promo);
            return null;
        }

        // White is the fallback for a missing or unparsable color.
        Color textColor = Color.white;
        Color playButtonColor = Color.white;
        if (b.textColor != null)
        {
            textColor = HexToColor(b.textColor, textColor);
        }
        if (b.buttonColor1 != null)
        {
            playButtonColor = HexToColor(b.buttonColor1, playButtonColor);
        }

        Rect buttonRect = new Rect();
        if (b != null && texture != null)
        {
            // Rect values are truncated to whole pixels. The JSON rect must have at least four
            // entries.
            buttonRect = new Rect((int)b.rect[0], (int)b.rect[1], (int)b.rect[2], (int)b.rect[3]);
        }

        if (playButtonText == null)
        {
            playButtonText = string.Empty;
        }
        if (promo != null && texture != null)
        {
            return new UIPromo(xPositionForAnimation: xPosition, promo: promo, buttonOnAdRect: buttonRect, buttonOnAdColor: playButtonColor, buttonOnAdText: playButtonText, buttonOnAdTextColor: textColor, promoTextureFrombackend: texture);
        }
        return null;
    }

    /// <summary>
    /// The landscape page is 1040 by 630 UI units and portrait swaps the two. The x component is
    /// the carousel step used for page spacing and tracker jumps.
    /// </summary>
    private Vector2 GetPromoSizeBasedOnOrientationUI()
    {
        float width = 1040f;
        float height = 630f;
        return (_isInPortraitMode) ? new Vector2(height, width) : new Vector2(width, height);
    }

    private GameObject GetUiPromoParent()
    {
        return (_isInPortraitMode) ? PortraitRectMask.gameObject : LandscapeRectMask.gameObject;
    }

    /// <summary>
    /// Must run after _activeLoadedPromos is filled. It links the ring, creates a fresh tracker and
    /// builds one page object per promo under the active orientation's mask. Selection happens
    /// afterwards in MoveScrollerToThisPromoOrFirstIfNull.
    /// </summary>
    private void ConstructUIElementsFromPromos()
    {
        SetupPromoLinkedList();

        Vector2 promoSize = GetPromoSizeBasedOnOrientationUI();
        _currentPromoTracker = new CurrentPromoTracker(promoSize.x);

        Vector2 halfOfPromoSize = promoSize * 0.5f;

        // The vertical placement is the overlay's world-space y scaled by a per-orientation factor
        // and used as the page's local y.
        float offsetToDisplayPromosInSpace = 0f;
        if (_isInPortraitMode)
        {
            offsetToDisplayPromosInSpace = OverlayPortrait.gameObject.transform.position.y * 0.95f;
        }
        else
        {
            offsetToDisplayPromosInSpace = OverlayLandscape.gameObject.transform.position.y * 0.915f;
        }

        foreach (UIPromo uiPromo in _activeLoadedPromos)
        {
            if (uiPromo.TextureOfPromoImageFromWeb != null)
            {
                GameObject promoParent = new GameObject("CrossPromoPage");
                RectTransform promoParentRT = promoParent.AddComponent<RectTransform>();
                uiPromo.UiPromoAdGameObject = promoParent;

                ComponentPromoInfo compInfo = promoParent.AddComponent<ComponentPromoInfo>();
                compInfo.promoInfo = uiPromo;

                promoParentRT.localPosition = new Vector3(0, offsetToDisplayPromosInSpace, 0);
                promoParentRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, promoSize.x);
                promoParentRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, promoSize.y);

                Image a = promoParent.AddComponent<Image>();
                a.sprite = Sprite.Create(uiPromo.TextureOfPromoImageFromWeb, new Rect(0, 0, uiPromo.TextureOfPromoImageFromWeb.width, uiPromo.TextureOfPromoImageFromWeb.height), new Vector2(0, 0));
                a.raycastTarget = false;
                a.preserveAspect = false;
                promoParent.transform.SetParent(GetUiPromoParent().transform);
                promoParent.transform.localScale = new Vector3(1, 1, 1);

                // BUTTON MANIPULATION
                GameObject promoButton = new GameObject("CrossPromoButton");
                Vector2 promoDimensions = new Vector2(uiPromo.TextureOfPromoImageFromWeb.width, uiPromo.TextureOfPromoImageFromWeb.height);
                // Maps image pixels to UI units. With a 1040x630 page and a 2080x1260 texture the
                // ratio is 0.5. A rect of (100, 900, 400, 200) then gives a 200x100 button at ap
                // (50, 450). Its center lands at (-520, 315) + (100, -50) + (50, -450) = (-370,
                // -185), measured from the top-left corner with y flipped.
                Vector2 pixelToPromoRatio = promoSize / promoDimensions;
                Vector2 buttonSize = new Vector2(uiPromo.ButtonOnAdRect.width, uiPromo.ButtonOnAdRect.height) * pixelToPromoRatio;

                RectTransform PromoButtonRectTransform = promoButton.AddComponent<RectTransform>();
                promoButton.transform.SetParent(promoParent.transform, true);
                promoButton.transform.localScale = new Vector3(1, 1, 1);

                Vector2 ap = new Vector2(uiPromo.ButtonOnAdRect.x, uiPromo.ButtonOnAdRect.y) * pixelToPromoRatio;
                PromoButtonRectTransform.localPosition = new Vector2(-halfOfPromoSize.x, halfOfPromoSize.y) + ((buttonSize * 0.5f) * new Vector2(1, -1) + ap * new Vector2(1, -1));
                PromoButtonRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonSize.x);
                PromoButtonRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, buttonSize.y);

                Image promoButtonImage = promoButton.AddComponent<Image>();
                promoButtonImage.sprite = PlayButtonForPromo;
                promoButtonImage.raycastTarget = false;
                promoButtonImage.preserveAspect = false;
                promoButtonImage.color = uiPromo.ButtonOnAdColor;

                // TEXT
                GameObject textPlayButton = new GameObject("CrossPromoButtonText");
                RectTransform playButtonTextRectTransform = textPlayButton.AddComponent<RectTransform>();
                textPlayButton.transform.SetParent(promoParent.transform, true);
                textPlayButton.transform.localScale = new Vector3(1, 1, 1);
                playButtonTextRectTransform.localPosition = PromoButtonRectTransform.localPosition;
                // The label is scaled to 0.8 and its box is enlarged by 1/0.8, so it covers the
                // button's area on screen. Best-fit sizing then picks a font size between 5 and
                // 200.
                float textSizeScaling = 0.8f;
                playButtonTextRectTransform.localScale = new Vector3(textSizeScaling, textSizeScaling, textSizeScaling);
                playButtonTextRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonSize.x / textSizeScaling);
                playButtonTextRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, buttonSize.y / textSizeScaling);

                Text playButtonTextText = textPlayButton.AddComponent<Text>();
                playButtonTextText.alignment = TextAnchor.MiddleCenter;
                playButtonTextText.font = BackendAndHomeageButtonTextFont;
                playButtonTextText.fontSize = 200;
                playButtonTextText.resizeTextForBestFit = true;
                playButtonTextText.resizeTextMinSize = 5;
                playButtonTextText.resizeTextMaxSize = playButtonTextText.fontSize;
                playButtonTextText.raycastTarget = false;
                playButtonTextText.color = uiPromo.ButtonOnAdTextColor;
                playButtonTextText.text = uiPromo.ButtonOnAdText;
                Outline outline = textPlayButton.AddComponent<Outline>();
                outline.effectColor = new Color(0f, 0f, 0f, 1f);
                outline.effectDistance = new Vector2(BackendTextOutlineSize, BackendTextOutlineSize);
            }
        }
    }

    #region OnPromoClick

    /// <summary>
    /// Ignored while clicks are blocked. Otherwise it opens the selected promo, or the homepage
    /// when no promo is selected, logs analytics for the promo or homepage case, and closes the
    /// dialog in every case that gets past the gate.
    /// </summary>
    private void OnPromoOrHomepageClick()
    {
        if (!_canLogAndPerformViewAndClickEvents)
        {
            return;
        }

        if (_currentPromoTracker != null)
        {
            UIPromo promo = _currentPromoTracker.GetCurrentPromo(_activeLoadedPromos);
            if (promo != null)
            {
                Salad.SaladAnalytics.Instance.GridPromos.LargeAdclick(promo.Promo.marketId, promo.Promo.id);
                DalmelorPromoLib.DoPromoClick(promo.Promo);
            }
            else
            {
                Salad.SaladAnalytics.Instance.GridPromos.LORVIVIOHomepageClick();
                DalmelorPromoLib.RedirectToLorvivioHomepage();
            }
        }
        else
        {
            DalmelorPromoLib.RedirectToLorvivioHomepage();
        }

        LORVIVIO.Backgammon.Main.Instance.DialogStateManager.CloseCurrentDialogIfPresent();
    }

    #endregion

    #region UI Manipulation

    /// <summary>
    /// A leading # is optional and three digits are doubled, so "f80" becomes "ff8800", giving (1,
    /// 0.533, 0). Any other length returns the fallback, and invalid hex digits make Convert throw,
    /// which is caught. Alpha is always 1.
    /// </summary>
    private static Color HexToColor(string hex, Color defaultColorIfFail)
    {
        try
        {
            if (hex == null)
            {
                return defaultColorIfFail;
            }

            if (hex.StartsWith("#"))
            {
                hex = hex.Remove(0, 1);
            }

            if (hex.Length == 3)
            {
                hex = string.Empty + hex[0] + hex[0] + hex[1] + hex[1] + hex[2] + hex[2];
            }

            if (hex.Length == 6)
            {
                float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
                float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
                float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
                return new Color(r, g, b);
            }
            return defaultColorIfFail;
        }
        catch (Exception)
        {
        }

        return defaultColorIfFail;
    }

    #region Misc UI

    /// <summary>
    /// Destroys any previous dots first, then lays out one dot per promo, 5 local units apart and
    /// centered. For 4 dots the width is 20 and x starts at 2.5-10=-7.5, giving -7.5, -2.5, 2.5 and
    /// 7.5. The selected dot is then moved onto the current dot.
    /// </summary>
    private void constructSelectionDots()
    {
        if (_dotsUnselected != null && _dotsUnselected.Count > 0)
        {
            for (int i = 0; i < _dotsUnselected.Count; ++i)
            {
                if (_dotsUnselected[i] != null)
                {
                    Destroy(_dotsUnselected[i]);
                }
            }
            _dotsUnselected.Clear();
        }

        if (_dotSelected != null)
        {
            Destroy(_dotSelected);
            _dotSelected = null;
        }

        // With no promos, the old dots are already gone and none are created.
        if (!isAnyAdLoaded())
        {
            return;
        }

        int NumCountForDisplayDot = _activeLoadedPromos.Count;

        Vector2 distanceFromParentObjectPortrait = new Vector2(2.5f, -45.7f);
        Vector2 distanceFromParentObjectLandscape = new Vector2(2.5f, -45.5f);
        Vector2 distanceFromParentObject = (_isInPortraitMode) ? distanceFromParentObjectPortrait : distanceFromParentObjectLandscape;

        float distanceInBetweenDot = 5f;
        float width = distanceInBetweenDot * NumCountForDisplayDot;

        Vector2 startPos = distanceFromParentObject - new Vector2(width * 0.5f, 0f);

        Transform parentObj = (_isInPortraitMode) ? OverlayPortrait.gameObject.transform : OverlayLandscape.gameObject.transform;

        // ADD UNSELECTED DOTS
        for (int i = 0; i < NumCountForDisplayDot; ++i)
        {
            GameObject dot = new GameObject("unselected");
            dot.transform.parent = parentObj;
            dot.transform.localPosition = new Vector3(startPos.x, startPos.y, 0);
            dot.transform.localScale = new Vector3(0.042f, 0.042f, 0.042f);
            _dotsUnselected.Add(dot);
            Image imageComponent = dot.AddComponent<Image>();
            imageComponent.sprite = DotUnselected;

            // Prep for the next dot
            startPos.x += distanceInBetweenDot;
        }

        // ADD SELECTED DOT
        _dotSelected = new GameObject("unselected");
        _dotSelected.transform.parent = parentObj;
        _dotSelected.transform.localPosition = new Vector3(startPos.x, startPos.y, 0);
        _dotSelected.transform.localScale = new Vector3(0.042f, 0.042f, 0.042f);
        Image imageSelectorComponent = _dotSelected.AddComponent<Image>();
        imageSelectorComponent.sprite = DotSelected;

        updateSelectionDotPositionBasedOnSelection();
    }

    /// <summary>
    /// Hides the selected dot whenever the index has no matching dot, such as -1 before the first
    /// selection or an index left over from a larger set.
    /// </summary>
    private void updateSelectionDotPositionBasedOnSelection()
    {
        if (_currentPromoTracker == null)
        {
            return;
        }
        if (_dotSelected != null)
        {
            int currentIndex = _currentPromoTracker.CurrentPromoIndex;
            if (currentIndex >= 0 && currentIndex < _dotsUnselected.Count)
            {
                _dotSelected.SetActive(true);
                _dotSelected.transform.localPosition = _dotsUnselected[currentIndex].transform.localPosition;
            }
            else
            {
                _dotSelected.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Promos are matched by id, and index 0 is kept when nothing matches. The jump is animated:
    /// the fresh tracker starts at 0, so choosing page 2 with width 1040 slides toward -2080 rather
    /// than appearing there at once.
    /// </summary>
    private void MoveScrollerToThisPromoOrFirstIfNull(PromoResult nullablePromoToPointTo)
    {
        if (_activeLoadedPromos.Count == 0)
        {
            return;
        }

        int indexToMoveTo = 0;
        if (nullablePromoToPointTo != null)
        {
            for (int i = 0; i < _activeLoadedPromos.Count; ++i)
            {
                if (_activeLoadedPromos[i].Promo.id.CompareTo(nullablePromoToPointTo.id) == 0)
                {
                    indexToMoveTo = i;
                    break;
                }
            }
        }

        _currentPromoTracker.SetCurrentPromo(_activeLoadedPromos, indexToMoveTo, false);
    }

    #endregion

    #endregion

    #region Misc Functions

    private void ValidateGridButtonOrder()
    {
    }

    /// <summary>
    /// Depth-first, parent before children. The counter is incremented for every node visited,
    /// including the match, so when counter starts at 0 and the result is true it holds the 1-based
    /// visit position of toFind. A null argument still increments it once and returns false.
    /// </summary>
    private bool FindRecursiveIndexIfAny(GameObject parent, GameObject toFind, ref int counter)
    {
        counter = counter + 1;
        if (parent == null || toFind == null)
        {
            return false;
        }
        if (parent == toFind)
        {
            return true;
        }
        for (int i = 0; i < parent.transform.childCount; ++i)
        {
            bool retVal = FindRecursiveIndexIfAny(parent.transform.GetChild(i).gameObject, toFind, ref counter);
            if (retVal)
            {
                return retVal;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs on every rebuild, including each retry while no promo is ready.
    /// </summary>
    private static void ResetPromoLoggingFlags(List<PromoResult> promos)
    {
        foreach (PromoResult promo in promos)
        {
            promo.ResetLoggingFlags();
        }
    }
    
    #endregion

    #region Create Construct State
    
    /// <summary>
    /// Blocks clicks, reads the orientation, and builds pages from the library's ready promos. It
    /// then updates the homepage and loading panels, re-enables clicks, selects the start page,
    /// builds the dots and shows the matching root. The arrows are refreshed before the build using
    /// the old list and again after it using the new one.
    /// </summary>
    private void ConstructDialogOnTheFly()
    {
        SetArrowButtonVisiblity();
        _canLogAndPerformViewAndClickEvents = false;
        _isInPortraitMode = DalmelorCrossPromoDialogController.GetIsInPortraitOrientationFlag();

        var promos = DalmelorPromoLib.GetReadyPromoResults();
        // A missing or empty result becomes an empty list, so the steps below run without pages
        // and the homepage panel appears.
        if (promos == null || promos.Count == 0)
        {
            promos = new List<PromoResult>();
            setIsAnyAdLoadedModeOrLoadingMode(false);
        }

        ResetPromoLoggingFlags(promos);

        SetupUI(promos);

        // Called after SetupUI so isAnyAdLoaded sees the new list: the homepage panel stays
        // visible only when no promo could be built.
        setIsAnyAdLoadedModeOrLoadingMode(false);

        _canLogAndPerformViewAndClickEvents = true;
        
        MoveScrollerToThisPromoOrFirstIfNull(NullableTopPromoToShowOnStart);
        constructSelectionDots();
        SetArrowButtonVisiblity();
        SetDialogVisiblityBasedOnOrientation();
    }

    private bool isAnyAdLoaded()
    {
        return _activeLoadedPromos != null && _activeLoadedPromos.Count > 0;
    }

    /// <summary>
    /// Loading mode shows only the loading background. Otherwise the homepage panel is shown only
    /// while the list is empty, and only for the active orientation; with pages loaded, neither
    /// panel is shown.
    /// </summary>
    private void setIsAnyAdLoadedModeOrLoadingMode(bool isLoadingMode)
    {
        _isInPortraitMode = DalmelorCrossPromoDialogController.GetIsInPortraitOrientationFlag();
        
        bool isAnyAdCurrentlyLoaded = !isLoadingMode;
        bool isAnyAdLoadedPrevious = isAnyAdLoaded();
        HomepagePanelPortrait.SetActive(isAnyAdCurrentlyLoaded && !isAnyAdLoadedPrevious && _isInPortraitMode);
        HomepagePanelLandscape.SetActive(isAnyAdCurrentlyLoaded && !isAnyAdLoadedPrevious && !_isInPortraitMode);
        LoadingBackgroundPortrait.SetActive(isLoadingMode && _isInPortraitMode);
        LoadingBackgroundLandscape.SetActive(isLoadingMode && !_isInPortraitMode);
            
        string loadingText = LORVIVIO.LORVIVIOLocalization.GetLocalizedText("Crosspromo.Loading", "Loading");
        TextLoadingPortrait.text = loadingText;
        TextLoadingLandscape.text = loadingText;
    }

    /// <summary>
    /// An empty input returns before anything is destroyed. Each promo that fails to decode is
    /// invalidated and takes no slot, so the pages stay contiguous: with the second of three
    /// failing, the positions are 0 and -1040.
    /// </summary>
    private void SetupUI(List<PromoResult> promos)
    {
        if (promos.Count == 0)
        {
            return;
        }

        DestroyLoadedPromos();

        float xPosition = 0f;
        float sizeOfImage = GetPromoSizeBasedOnOrientationUI().x;

        foreach (PromoResult promo in promos)
        {
            UIPromo res = CreateUIPromoFromDalmelorPromo(loadPortrait: _isInPortraitMode, promo: promo, xPosition: xPosition);
            if (res != null)
            {
                _activeLoadedPromos.Add(res);
                xPosition -= sizeOfImage;
            }
            else
            {
                DalmelorPromoLib.InvalidatePromo(promo);
            }
        }

        ConstructUIElementsFromPromos();
    }

    private void ValidateDialogOnStart()
    {

    }

    #endregion

    #region Reload UI

    /// <summary>
    /// While nothing is loaded, a build is attempted each time the countdown hits zero; after a
    /// build resets it to 2, that means every second frame. An orientation switch destroys the
    /// current pages and rebuilds in the same frame.
    /// </summary>
    private void ReloadUIIfRequired()
    {
        bool _isOrientationCheckPortraitMode = DalmelorCrossPromoDialogController.GetIsInPortraitOrientationFlag();
        bool isModeSwitch = !(_isOrientationCheckPortraitMode == _isInPortraitMode);

        if (!isAnyAdLoaded() || isModeSwitch)
        {
            _isInPortraitMode = DalmelorCrossPromoDialogController.GetIsInPortraitOrientationFlag();
            SetDialogVisiblityBasedOnOrientation();
            SetArrowButtonVisiblity();

            if(isModeSwitch)
            {
                _framesToStartLoading = 6;
                DestroyLoadedPromos();
            }

            _framesToStartLoading--;
            if (_framesToStartLoading <= 0 || isModeSwitch)
            {
                _framesToStartLoading = NumFramesToWaitBeforeLoadingStart;
                ConstructDialogOnTheFly();
            }   
        }
    }

    /// <summary>
    /// All four arrows follow whether any page is loaded, so they are hidden in both orientations
    /// while the list is empty.
    /// </summary>
    private void SetArrowButtonVisiblity()
    {
        bool hasImages = (_activeLoadedPromos != null && _activeLoadedPromos.Count > 0);
        ButtonLandscapeArrowLeftClick.gameObject.SetActive(hasImages);
        ButtonLandscapeArrowRightClick.gameObject.SetActive(hasImages);
        ButtonPortraitArrowLeftClick.gameObject.SetActive(hasImages);
        ButtonPortraitArrowRightClick.gameObject.SetActive(hasImages);
    }

    /// <summary>
    /// Each page object is destroyed together with its button and label children, and each texture
    /// is destroyed explicitly, since Texture2D objects hold engine memory that is only freed by
    /// Destroy. The list is then emptied, which is what isAnyAdLoaded and ReloadUIIfRequired use as
    /// the trigger to reload.
    /// </summary>
    private void DestroyLoadedPromos()
    {
        if (_activeLoadedPromos == null)
        {
            return;
        }
        for (int i = 0; i < _activeLoadedPromos.Count; ++i)
        {
            UIPromo promo = _activeLoadedPromos[i];
            if (promo != null)
            {
                if (promo.UiPromoAdGameObject != null)
                {
                    Destroy(promo.UiPromoAdGameObject);
                }
                if (promo.TextureOfPromoImageFromWeb != null)
                {
                    Destroy(promo.TextureOfPromoImageFromWeb);
                }
            }
        }

        _activeLoadedPromos.Clear();
    }

    #endregion
}
