/*
 * Draws a backgammon board from a game-model state and animates rolls, doubles, moves, hits,
 * bear-offs and gammon celebrations on it. Awake wires the buttons to GameActions and builds fixed
 * pools: 15 checker images per player, 24 checker buttons and 26 per-field stacks, where index 0
 * is home, 1–24 are the points and 25 is the bar. UpdateBoardState redraws everything from the
 * first pending move's state, or from the model's state when no move is pending. Move animation is
 * a callback chain (DoAnimateMove, MidMove, FinalizeMove, MoveFinished, NextMove) that works
 * through Settings.PendingMoves from the front, one move per pass. When the list is empty, the
 * chain advances the model and fires GamePlayDoNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LORVIVIO;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.GameLogic;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;
using Ext = DG.Tweening.ShortcutExtensions46;
using System.Linq;

public class GameplayUIController : StateControllerUiBehaviour {
    /// <summary>
    /// Both are looked up on Main.Instance at every access rather than cached.
    /// </summary>
    private AppSettings Settings { get { return Main.Instance.AppSettings; } }
    private GameModel GameModel { get { return Main.Instance.GameModel; } }

    public List<AtlasImage> indicators = new List<AtlasImage>();
    public List<Sprite> Boards;

    public AvatarController Avatar1;
    public AvatarController Avatar2;
    public AtlasImage PlayerIndicator1;
    public AtlasImage PlayerIndicator2;
    public GameActionButton BackButton;
    public GameActionButton Board;
    public AtlasImage Home1;
    public AtlasImage Home2;
    public GameActionButton RollButton;
    public GameObject Fields;
    public GameObject CheckerButtons;
    public AtlasImage CheckerPrefab;
    public GameActionButton CheckerButtonPrefab;
    public GameActionButton Band1;
    public GameActionButton Band2;
    public List<DiceController> Dice;

    /// <summary>
    /// Field indices used by the per-field stacks: 0 is a player's home, 1–24 the points and 25 the
    /// bar; GetCheckerPos converts player 2's numbers before drawing.
    /// </summary>
    public const int TOTAL_FIELDS = 26;

    public List<GameActionButton> FieldButtons = new List<GameActionButton>();
    public List<GameActionButton> checkerButtons = new List<GameActionButton>();
    /// <summary>
    /// Per-field stacks of placed checker images; the last entry is the top checker that highlights
    /// and moves act on.
    /// </summary>
    public List<List<AtlasImage>> checkers1 = new List<List<AtlasImage>>();
    public List<List<AtlasImage>> checkers2 = new List<List<AtlasImage>>();
    /// <summary>
    /// Pool of 15 images per player made in Awake; ResetPlayerCheckers deals them out front-first.
    /// </summary>
    private List<AtlasImage> allCheckers1 = new List<AtlasImage>();
    private List<AtlasImage> allCheckers2 = new List<AtlasImage>();
    /// <summary>
    /// Side-view images under the home objects; one is made opaque per checker at field 0.
    /// </summary>
    private List<AtlasImage> home1checkers = new List<AtlasImage>();
    private List<AtlasImage> home2checkers = new List<AtlasImage>();
    public GameObject Checkers;
    public GameObject TutorialDim;
    public GameObject IndicatorsHolder;
    public AtlasImage Band1Indicator;
    public AtlasImage Band2Indicator;
    public GameActionButton ScoreButton;
    public GameActionButton UndoButton;
    public GameActionButton DoubleButton;
    public GameObject DiceHolder;
    public GameObject Backgammon;
    public GameObject Overlay;
    public BubbleController Bubble;
    public GameObject GuiLayer;
    public GameObject Tutorial;
    public GameObject Double;
    /// <summary>
    /// Set when a roll or move animation starts; cleared when Roll ends or when NextMove finds no
    /// pending move.
    /// </summary>
    public bool Animating;

    #region Event Handlers

    protected override void Awake() {
        base.Awake();
        // In the tutorial, Back leaves it, and a tap on it goes on from a step that explains.
        BackButton.RegisterClick(Settings.PlayingTutorial ? GameAction.TutorialQuit : GameAction.BackButton);
        Tutorial.GetComponent<GameActionButton>().RegisterClick(GameAction.GamePlayContinue);
        RollButton.RegisterClick(GameAction.GamePlayRoll);
        Home1.GetComponent<GameActionButton>().RegisterClick(GameAction.GamePlayHome);
        Home2.GetComponent<GameActionButton>().RegisterClick(GameAction.GamePlayHome);
        Band1.RegisterClick(GameAction.GamePlayBand);
        Band2.RegisterClick(GameAction.GamePlayBand);
        ScoreButton.RegisterClick(GameAction.GamePlayScore);
        UndoButton.RegisterClick(GameAction.GamePlayUndo);
        DoubleButton.RegisterClick(GameAction.GamePlayDouble);
        // A tap on the bare board sends GamePlayChecker with -1, apart from the checker buttons'
        // values 1–24.
        Board.RegisterClick(GameAction.GamePlayChecker, -1);

        Helpers.SetLocalizedText(BackButton, "BackButton");
        Helpers.SetLocalizedText(RollButton, "Roll");
        Helpers.SetLocalizedText(ScoreButton, "Score");
        Helpers.SetLocalizedText(UndoButton, "Undo");
        Helpers.SetLocalizedText(Helpers.GetChildAt(DoubleButton.gameObject, 0), "Double");


        foreach (Transform child in Home1.transform) {
            var checker = child.GetComponent<AtlasImage>();
            if (checker == null) {
                continue;
            }
            // The piece index plus one is formatted as two digits, so piece 0 loads
            // checker-side01.
            checker.SetSpriteAndMaterialWithName(String.Format("checker-side{0:00}", Settings.Player1Piece + 1), 0);
            home1checkers.Add(checker);
        }
        foreach (Transform child in Home2.transform) {
            var checker = child.GetComponent<AtlasImage>();
            if (checker == null) {
                continue;
            }
            checker.SetSpriteAndMaterialWithName(String.Format("checker-side{0:00}", Settings.Player2Piece + 1), 0);
            home2checkers.Add(checker);
        }

        // Each field child's click carries its 1-based position among Fields' children, so child
        // order must match point order 1–24.
        foreach (Transform child in Fields.transform) {
            var button = child.GetComponent<GameActionButton>();
            FieldButtons.Add(button);
            int index = FieldButtons.IndexOf(button) + 1;
            button.RegisterClick(GameAction.GamePlayField, index);
        }
        // One checker button per point, parked inactive; HighlightChecker moves checkerButtons[f -
        // 1] onto point f's top checker.
        for (int i = 0; i < 24; i++) {
            var checkerButton = Instantiate(CheckerButtonPrefab);
            checkerButton.transform.SetParent(CheckerButtons.transform);
            checkerButton.gameObject.SetActive(false);
            checkerButtons.Add(checkerButton);
            checkerButton.RegisterClick(GameAction.GamePlayChecker, i + 1);
        }

        foreach (Transform child in IndicatorsHolder.transform) {
            var image = child.GetComponent<AtlasImage>();
            image.raycastTarget = false;
            indicators.Add(image);
        }

        for (int i = 0; i < TOTAL_FIELDS; i++) {
            checkers1.Add(new List<AtlasImage>());
            checkers2.Add(new List<AtlasImage>());
        }
        for (int i = 0; i < 15; i++) {
            allCheckers1.Add(InstantiateChecker(Settings.Player1Piece));
            allCheckers2.Add(InstantiateChecker(Settings.Player2Piece));
        }
    }

    public override void OnUpdate() {
        base.OnUpdate();
    }

    #endregion

    #region Gameplay Stuff

    /**
     * Updates board state based on the pending move or Main.Instance.GameModel.
     */
    public void UpdateBoardState() {
        // While moves wait to be animated, the first pending move's state is drawn rather than the
        // model's.
        GameModelState state;
        if (Settings.PendingMoves.Count > 0) {
            state = Settings.PendingMoves[0].gameState;
        }
        else {
            state = GameModel.gameState;
        }
        // Every home side image starts transparent; ResetPlayerCheckers then reveals one per
        // checker at field 0.
        for (int i = 0; i < 15; i++) {
            home1checkers[i].color = new Color(1, 1, 1, 0);
            home2checkers[i].color = new Color(1, 1, 1, 0);
        }
        ResetPlayerCheckers(state, 1);
        ResetPlayerCheckers(state, 2);
        UpdateIndicators();
        UpdateBandIndicators();
        UpdateScore();
        UpdateDiceState();
    }

    private void UpdateScore() {
        GameModelState state;
        if (Settings.PendingMoves.Count > 0) {
            state = Settings.PendingMoves[0].gameState;
        }
        else {
            state = GameModel.gameState;
        }
        // Shows each player's pip count in the second Text found under that player's indicator.
        PlayerIndicator1.GetComponentsInChildren<Text>()[1].text = state.CalcPip(1).ToString();
        PlayerIndicator2.GetComponentsInChildren<Text>()[1].text = state.CalcPip(2).ToString();
    }
    /// <summary>
    /// Pool images are parented under Checkers and ignore raycasts, so taps reach the buttons
    /// beneath them.
    /// </summary>
    private AtlasImage InstantiateChecker(int theme) {
        AtlasImage checker = Instantiate(CheckerPrefab);
        checker.transform.SetParent(Checkers.transform);
        checker.SetSpriteAndMaterialWithName(string.Format("checker{0:00}", theme + 1), 0);
        checker.raycastTarget = false;
        return checker;
    }

    /**
     * Places the player's checkers on their fields, the bar and the home field according to the given state.
     */
    void ResetPlayerCheckers(GameModelState gameState, int player) {
        // A copy of the pool, so RemoveAt can deal images out without emptying allCheckers1 or
        // allCheckers2.
        List<AtlasImage> checkers = new List<AtlasImage>();
        List<AtlasImage> home;
        List<List<AtlasImage>> boardCheckers;
        int[] modelState;
        if (player == 1) {
            checkers.AddRange(allCheckers1);
            home = home1checkers;
            boardCheckers = checkers1;
            modelState = gameState.Checkers1;
        }
        else {
            checkers.AddRange(allCheckers2);
            home = home2checkers;
            boardCheckers = checkers2;
            modelState = gameState.Checkers2;
        }
        for (int i = 0; i < TOTAL_FIELDS; i++) {
            boardCheckers[i].Clear();
        }
        // Deals pool images front-first in field order, so the model's counts must total no more
        // than the 15 pooled. Example: Checkers1[6] = 5 places five images on point 6 at stack
        // indices 0–4.
        for (int field = 0; field < TOTAL_FIELDS; field++) {
            for (int index = 0; index < modelState[field]; index++) {
                AtlasImage checker = checkers[0];
                // Checkers at home stay transparent because the home field is drawn by the side
                // images instead.
                checker.color = field == 0 ? new Color(1, 1, 1, 0) : new Color(1, 1, 1);
                checkers.RemoveAt(0);
                boardCheckers[field].Add(checker);
                checker.transform.SetPositionAndRotation(GetCheckerPos(player, field, index), Quaternion.identity);
                // A zero-length tween snaps the scale back to the prefab's world scale.
                checker.transform.DOScale(CheckerPrefab.transform.lossyScale, 0);
            }
        }
        // Needs at least modelState[0] side images under the home object.
        for (int i = 0; i < modelState[0]; i++) {
            home[i].color = new Color(1, 1, 1);
        }
    }

    /// <summary>
    /// The tutorial is always drawn from player 1's side, whatever the model's current player.
    /// </summary>
    public bool IsSecondPlayer() {
        return !Settings.PlayingTutorial && GameModel.gameState.CurrentPlayer == 2;
    }

    /// <summary>
    /// Undoes every highlight: returns lifted checkers and buttons to their usual parents, and
    /// hides all buttons plus the bear-off target, home child 15.
    /// </summary>
    public void HideHighlights() {
        for (int i = 0; i < 15; i++) {
            allCheckers1[i].transform.parent = Checkers.transform;
            allCheckers2[i].transform.parent = Checkers.transform;
        }
        for (int i = 0; i < 24; i++) {
            checkerButtons[i].gameObject.SetActive(false);
            checkerButtons[i].transform.parent = CheckerButtons.transform;
            FieldButtons[i].gameObject.SetActive(false);
            FieldButtons[i].transform.parent = Fields.transform;
        }
        Band1.gameObject.SetActive(false);
        Band1.transform.parent = GuiLayer.transform;
        Band1Indicator.transform.parent = GuiLayer.transform;
        Band2.gameObject.SetActive(false);
        Band2Indicator.transform.parent = GuiLayer.transform;
        Band2.transform.parent = GuiLayer.transform;
        Helpers.EnableChild(Home1.gameObject, 15, false);
        Helpers.EnableChild(Home2.gameObject, 15, false);
    }

    /**
     * Highlights fields with movable checkers
     */
    public void HighlightMoves(int selected = -1) {
        // Collects the distinct source fields of every single move available in the model's state.
        var moves = LORVIVIO.Backgammon.GameLogic.Data.PossibleMoves.GetSingleMoves(GameModel.gameState).Select(m => m.From).Distinct().ToArray();
        for (int i = 0; i < TOTAL_FIELDS; i++) {
            if (moves.Contains(i)) {
                float alpha;
                // Example: with field 13 selected and field 8 also movable, 13 gets alpha 1 and 8
                // gets 0.2; with nothing selected, both get 0.6.
                if (selected != -1) {
                    if (selected == i) {
                        alpha = 1;
                    }
                    else {
                        alpha = 0.2f;
                    }
                }
                else {
                    alpha = 0.6f;
                }
                HighlightChecker(i, alpha);
            }
        }
    }

    public void HighlightChecker(int field, float alpha = 1f) {
        // Stacks are chosen by IsSecondPlayer, so the tutorial always uses player 1's stacks.
        var checkers = IsSecondPlayer() ? checkers2 : checkers1;
        GameObject target = checkers[field].Last().gameObject;
        GameObject button;
        // Field 25 is the bar, whose band button already sits in place; for points 1–24, the
        // point's checker button is moved onto the top checker's slot.
        if (field == 25) {
            if (IsSecondPlayer()) {
                button = Band2.gameObject;
            }
            else {
                button = Band1.gameObject;
            }
        }
        else {
            button = checkerButtons[field - 1].gameObject;
            button.transform.SetPositionAndRotation(GetCheckerPos(GameModel.gameState.CurrentPlayer, field, checkers[field].Count - 1), Quaternion.identity);
        }
        button.SetActive(true);
        button.GetComponent<CanvasGroup>().alpha = alpha;
        // The top checker is lifted to Overlay so it draws above the board.
        target.transform.parent = Overlay.transform;

        // Under the tutorial dim, the button is raised above the dim but made fully transparent,
        // so only the lifted checker shows while the button stays in place over it.
        if (TutorialDim.activeSelf) {
            if (button == Band1.gameObject) {
                Band1Indicator.transform.parent = TutorialDim.transform;
            }
            button.transform.parent = TutorialDim.transform;
            button.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    /**
     * Highlights single fields by its numbers
     */
    public void HighlightFields(List<int> fields) {
        if (IsSecondPlayer()) {
            // For the second player, the given numbers are converted through
            // GetOppositePointNumber before being matched against the buttons.
            fields = fields.Select(GameModelState.GetOppositePointNumber).ToList();
        }
        HighlightFields(fields.ToArray());
    }

    public void HighlightFields(params int[] fields) {
        // Buttons 0–23 stand for points 1–24, and any point not listed is hidden, so each call
        // replaces the previous field highlight.
        for (int i = 0; i < 24; i++) {
            var button = FieldButtons[i];
            int num = i + 1;
            if (fields.Contains(num)) {
                button.gameObject.SetActive(true);
                if (TutorialDim.activeSelf) {
                    button.transform.parent = TutorialDim.transform;
                }
            }
            else {
                button.gameObject.SetActive(false);
            }
        }
        // Field 0 means bearing off: it enables child 15 of the current side's home object, which
        // HideHighlights disables again.
        if (fields.Contains(0)) {
            if (IsSecondPlayer()) {
                Helpers.EnableChild(Home2.gameObject, 15, true);
            }
            else {
                Helpers.EnableChild(Home1.gameObject, 15, true);
            }
        }
    }

    public void AnimateMove() {
        // Animating stays set until NextMove has worked through Settings.PendingMoves.
        Animating = true;

        NextMove();
    }

    public IEnumerator Roll() {
        Animating = true;

        // The flag lives in Settings, so a second start while it is set skips advancing the model;
        // outside the tutorial, the model's DoNext runs once before CurrentDices is read below.
        if (!Settings.Rolling) {
            Settings.Rolling = true;
            if (!Settings.PlayingTutorial) {
                Main.Instance.GameModel.DoNext(null, false, false, false);
            }
        }

        SaladAudioSource.Current.PlayAudioClip("diceroll");
        Dice[0].SetColor(Color.white);
        Dice[1].SetColor(Color.white);
        Dice[2].gameObject.SetActive(false);
        Dice[3].gameObject.SetActive(false);

        // The holder grows to three times the controller's world x scale in 0.2 s, then shrinks
        // back over 0.8 s while the dice spin; the one-second wait covers that shrink.
        float scale = transform.lossyScale.x;
        DiceHolder.transform.DOScale(3 * scale, 0.2f);
        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < 2; i++) {
            Dice[i].Rolling = true;
            Dice[i].Value = Main.Instance.GameModel.CurrentDices[i];
        }

        DiceHolder.transform.DOScale(1 * scale, 0.8f);
        yield return new WaitForSeconds(1);
        for (int i = 0; i < 2; i++) {
            Dice[i].Rolling = false;
        }
        // While Settings.Rolling is set, UpdateDiceState draws these stored values, all grey.
        Settings.PreviousDice = new List<int>();
        Settings.PreviousDice.AddRange(Main.Instance.GameModel.CurrentDices);

        Animating = false;
        Settings.Rolling = false;
        Main.Instance.GameStateManager.FireAction(GameAction.GamePlayDoNext);
    }

    public void AnimateDouble() {
        SaladAudioSource.Current.PlayAudioClip("doubles");
        // A double shows four dice of the first value; dice 2 and 3 start on dice 0 and 1 and
        // slide out to their own places in 0.5 s before GamePlayDoNext fires.
        for (var i = 0; i < 4; i++) {
            Dice[i].Value = GameModel.CurrentDices[0];
            Dice[i].gameObject.SetActive(true);
            Dice[i].SetColor(Color.white);
        }
        var tr2 = Dice[2].transform.position;
        var tr3 = Dice[3].transform.position;
        Dice[2].transform.SetPositionAndRotation(Dice[0].transform.position, Quaternion.identity);
        Dice[3].transform.SetPositionAndRotation(Dice[1].transform.position, Quaternion.identity);
        Dice[2].transform.DOMove(tr2, 0.5f);
        Dice[3].transform.DOMove(tr3, 0.5f)
            .OnComplete(() => Main.Instance.GameStateManager.FireAction(GameAction.GamePlayDoNext));
    }

    public IEnumerator AnimateBackgammon(bool backgammon) {
        // Child 0 is the backdrop and child 1 the title, and both start transparent. The title
        // fades in over 1 s and the backdrop over 2 s. At 2 s the backdrop fades out, at 2.4 s the
        // title does, and at 3.4 s the object is hidden and GamePlayDoNext fires.
        var images = Backgammon.GetComponentsInChildren<AtlasImage>();
        if (backgammon) {
            images[0].SetSpriteAndMaterialWithName("celeb_backgammon_back", 0);
            images[1].SetSpriteAndMaterialWithName("celeb_backgammon", 0);
        } else {
            images[0].SetSpriteAndMaterialWithName("celeb_gammon_back", 0);
            images[1].SetSpriteAndMaterialWithName("celeb_gammon", 0);
        }
        images.ToList().ForEach(i => i.color = new Color(1, 1, 1, 0));
        Backgammon.SetActive(true);
        Ext.DOFade(images[1], 1, 1);
        Ext.DOFade(images[0], 1, 2);
        yield return new WaitForSeconds(2);
        Ext.DOFade(images[0], 0, 1);
        yield return new WaitForSeconds(0.4f);
        Ext.DOFade(images[1], 0, 1);
        yield return new WaitForSeconds(1);
        Backgammon.SetActive(false);
        Main.Instance.GameStateManager.FireAction(GameAction.GamePlayDoNext);
    }

    /// <summary>
    /// Carries one move's state through its tween callbacks: the opponent's number, both players'
    /// stacks, the moving checker's transform and its final position.
    /// </summary>
    public class MoveAnimData {
        public int enemy;
        public List<List<AtlasImage>> playerCheckers;
        public List<List<AtlasImage>> enemyCheckers;
        public Transform tr;
        public Vector3 dest;
    }

    /// <summary>
    /// Each pass greys the die the front move used and animates that move; MoveFinished removes the
    /// move and calls back here until the list is empty, and then the model advances and
    /// GamePlayDoNext fires.
    /// </summary>
    private void NextMove() {
        UpdateIndicators();
        UpdateScore();
        if (Settings.PendingMoves.Count > 0) {
            // Greys the first still-white active die matching the move, searching 2, 0, 1, 3, the
            // reverse of UpdateDiceState's order, which leaves the available dice white. Example:
            // a double of 5 with two hops left has dice 3 and 1 white, so this move greys die 1.
            var die = new[] {Dice[2], Dice[0], Dice[1], Dice[3]}.Where(
                    d => d.gameObject.activeSelf && d.GetComponent<AtlasImage>().color == Color.white)
                .FirstOrDefault(d => d.Value == Settings.PendingMoves[0].move.DiceUsed);
            if (die != null) {
                die.GetComponent<AtlasImage>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            DoAnimateMove();
        }
        else {
            Animating = false;
            Main.Instance.GameModel.DoNext(null, false, false, false);
            Main.Instance.GameStateManager.FireAction(GameAction.GamePlayDoNext);
        }
    }

    public void UpdateDiceState() {
        // During a roll, the last roll's values are shown with none available, so all of them are
        // grey.
        if (Settings.Rolling) {
            UpdateDiceState(Settings.PreviousDice, new List<int>());
        }
        else if (Settings.PendingMoves.Count > 0) {
            UpdateDiceState(GameModel.CurrentDices, Settings.PendingMoves[0].gameState.DiceHops);
        }
        else {
            UpdateDiceState(GameModel.CurrentDices, GameModel.gameState.DiceHops);
        }
    }

    /// <summary>
    /// Shows one die per current value, up to four, then colours them in the order 3, 1, 0, 2. Each
    /// active die whose value is still in availableDice claims one copy and stays white, and the
    /// rest turn grey. Example: dice 3 and 4 with availableDice [4] leave die 1 white and die 0
    /// grey.
    /// </summary>
    private void UpdateDiceState(List<int> currentDices, List<int> availableDice) {
        for (int i = 0; i < 4; i++) {
            Dice[i].gameObject.SetActive(false);
            // All four dice are hidden and returned to DiceHolder first, so dice beyond the count
            // of currentDices stay hidden.
            Dice[i].transform.parent = DiceHolder.transform;
        }
        List<int> usedDice = new List<int>();
        usedDice.AddRange(availableDice);
        for (int i = 0; i < currentDices.Count; i++) {
            Dice[i].Value = currentDices[i];
            Dice[i].gameObject.SetActive(true);
        }
        foreach (int index in new[] { 3, 1, 0, 2 }) {
            if (!Dice[index].gameObject.activeSelf) {
                continue;
            }
            if (usedDice.Contains(Dice[index].Value)) {
                usedDice.Remove(Dice[index].Value);
                Dice[index].SetColor(Color.white);
            }
            else {
                Dice[index].SetColor(new Color(0.5f, 0.5f, 0.5f));
            }
        }
    }

    /// <summary>
    /// Starts the front pending move: the top checker at move.From rises to the Checkers row's
    /// height at its own x, then MidMove carries it across. The stacks are updated at once, before
    /// the tweens end, so dest uses move.To's count before the add; three checkers already there
    /// give stack index 3.
    /// </summary>
    public void DoAnimateMove() {
        SaladAudioSource.Current.PlayAudioClip("movepiece");
        MoveAnimData data = new MoveAnimData();
        MoveState animatedMove = Settings.PendingMoves[0];
        Move move = animatedMove.move;
        if (move.Player == 1) {
            data.enemy = 2;
            data.playerCheckers = checkers1;
            data.enemyCheckers = checkers2;
        }
        else {
            data.enemy = 1;
            data.playerCheckers = checkers2;
            data.enemyCheckers = checkers1;
        }
        AtlasImage checker = data.playerCheckers[move.From].Last();
        data.dest = GetCheckerPos(move.Player, move.To, data.playerCheckers[move.To].Count);
        data.tr = checker.transform;
        var x = data.tr.position.x;
        var y = Checkers.transform.position.y;
        data.tr.parent = Overlay.transform;
        data.tr.DOMove(new Vector3(x, y), 0.5f).OnComplete(() => MidMove(data));
        data.playerCheckers[move.From].Remove(checker);
        data.playerCheckers[move.To].Add(checker);
        UpdateBandIndicators();
    }

    void MidMove(MoveAnimData data) {
        // If the checker is already in the destination column, the sideways leg is skipped.
        if (data.tr.position.x == data.dest.x) {
            FinalizeMove(data);
        }
        else {
            // The sideways leg keeps the checker's current height.
            data.tr.DOMove(new Vector2(data.dest.x, data.tr.position.y), 0.5f).OnComplete(() => FinalizeMove(data));
        }
    }

    /// <summary>
    /// Ends the move with the vertical leg to dest. On a hit, the opponent's top checker at the
    /// converted point grows 1.5x, flies to its bar and shrinks back. That chain takes 1.5 s
    /// against the mover's 0.5 s, and only its end calls MoveFinished, so each move finishes once.
    /// </summary>
    void FinalizeMove(MoveAnimData data) {
        MoveState animatedMove = Settings.PendingMoves[0];
        Move move = animatedMove.move;
        if (move.IsHit) {
            SaladAudioSource.Current.PlayAudioClip("knockpiece");
            int field = GameModelState.GetOppositePointNumber(move.To);
            var enemyChecker = data.enemyCheckers[field].Last();
            var scale = CheckerPrefab.transform.lossyScale.x;
            enemyChecker.transform.SetParent(Overlay.transform);
            enemyChecker.transform.DOScale(1.5f * scale, 0.5f)
                .OnComplete(() => enemyChecker.transform.DOMove(GetCheckerPos(data.enemy, 25, 0), 0.5f).OnComplete(() => {
                    enemyChecker.transform.DOScale(1 * scale, 0.5f).OnComplete(MoveFinished);
                    enemyChecker.transform.SetParent(Checkers.transform);
                }));
            data.enemyCheckers[field].Remove(enemyChecker);
            data.enemyCheckers[25].Add(enemyChecker);
            UpdateBandIndicators();
        }
        data.tr.DOMove(data.dest, 0.5f).OnComplete(() => {
            data.tr.parent = Checkers.transform;
            if (!move.IsHit) {
                MoveFinished();
            }
        });
        // Bearing off: the moving image fades out and the side image for the new home count fades
        // in. The stack already holds this checker, so the first checker borne off reveals
        // home1checkers[0].
        if (data.dest == Home1.transform.position) {
            SaladAudioSource.Current.PlayAudioClip("bearoff");
            Helpers.Fade(data.tr.GetComponent<AtlasImage>(), 0, 0.5f);
            Helpers.Fade(home1checkers[checkers1[0].Count - 1], 1, 0.5f);
        }
        else if (data.dest == Home2.transform.position) {
            SaladAudioSource.Current.PlayAudioClip("bearoff");
            Helpers.Fade(data.tr.GetComponent<AtlasImage>(), 0, 0.5f);
            Helpers.Fade(home2checkers[checkers2[0].Count - 1], 1, 0.5f);
        }
    }

    void MoveFinished() {
        // The move is removed only now because every step before this one reads PendingMoves[0].
        Settings.PendingMoves.RemoveAt(0);
        NextMove();
    }

    /// <summary>
    /// Maps a player's field and stack slot to a world position. Slots past 4 share slot 4, so at
    /// most five checkers are drawn apart, which is why UpdateIndicators shows a count above five.
    /// Player 2's field is converted before the home and bar checks.
    /// </summary>
    private Vector2 GetCheckerPos(int player, int field, int index) {
        index = Math.Min(index, 4);
        if (player == 2) {
            field = GameModelState.GetOppositePointNumber(field);
        }
        if (field == 0) {
            if (player == 1) {
                return Home1.transform.position;
            }
            return Home2.transform.position;
        }
        if (field == 25) {
            if (player == 1) {
                return Band1.transform.position;
            }
            return Band2.transform.position;
        }
        field--;
        // Points 1–12 stack downward from above their button, and 13–24 stack upward from below
        // it. Example at scale 1: point 5 slot 0 sits 177 above the button and slot 4 sits 63
        // below; point 20 slot 0 sits 183 below.
        int dir = field < 12 ? 1 : -1;
        var scale = Checkers.transform.lossyScale.y;
        return (Vector2) (FieldButtons[field].transform.position + new Vector3(0f, -3 * scale) +
               new Vector3(0, (180 - 60 * index) * dir * scale));
    }

    /// <summary>
    /// Shows a count badge on each point holding more than five checkers. Player 2's stack is read
    /// at 25 - field to line up with player 1's numbering, and player 1 is checked first.
    /// </summary>
    private void UpdateIndicators() {
        for (int i = 0; i < 24; i++) {
            int field = i + 1;
            int player1Count = checkers1[field].Count;
            int player2Count = checkers2[25 - field].Count;

            AtlasImage indicator = indicators[i];
            if (player1Count > 5) {
                indicator.SetSpriteAndMaterialWithName("gameplay_indicator1", 0);
                indicator.gameObject.SetActive(true);
                indicator.GetComponentInChildren<Text>().text = player1Count.ToString();
            }
            else if (player2Count > 5) {
                indicator.SetSpriteAndMaterialWithName("gameplay_indicator2", 0);
                indicator.gameObject.SetActive(true);
                indicator.GetComponentInChildren<Text>().text = player2Count.ToString();
            }
            else {
                indicator.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each bar badge shows that player's checker count on field 25 and is hidden when the count is
    /// zero.
    /// </summary>
    private void UpdateBandIndicators() {
        if (checkers1[25].Count > 0) {
            Band1Indicator.gameObject.SetActive(true);
            Band1Indicator.GetComponentInChildren<Text>().text = checkers1[25].Count.ToString();
        }
        else {
            Band1Indicator.gameObject.SetActive(false);
        }
        if (checkers2[25].Count > 0) {
            Band2Indicator.gameObject.SetActive(true);
            Band2Indicator.GetComponentInChildren<Text>().text = checkers2[25].Count.ToString();
        }
        else {
            Band2Indicator.gameObject.SetActive(false);
        }
    }
    #endregion
}
