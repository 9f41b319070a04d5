/*
 * Builds and lays out the golf heads-up display with the Futile 2D framework: Start initializes
 * Futile, loads the gui atlas and font, creates labels, icons, par rings, stroke dots and buttons,
 * and wires button signals to GameManager handlers. Game code updates the display through static
 * methods that reach the single component through Instance. Update repositions the elements each
 * frame relative to the screen center, and Start calls it once so the first frame is already laid
 * out.
 */
using UnityEngine;
using System.Linq;

public class FGui : MonoBehaviour {
	/// <summary>
	/// Assigned in Start; the static members read through it, so those without a null check must
	/// only be called after Start has run.
	/// </summary>
	public static FGui Instance;
	FStage _stage;

    public static float _screenShortest = 0;
    public static float _baseScale = 0;

    FLabel _holeLbl;
    FLabel _ballsLbl;
    FLabel _parLbl;
    FLabel _strokeLbl;
    FLabel _refills;

    FSprite _ballIcon;
    FSprite _strokeIcon;
    FSprite _holeIcon;
    FSprite _parIcon;
    FSprite _crossHair;
    FSprite _refillIcon;

    /// <summary>
    /// Fixed pools of 25 sprites each; rings mark the par for the hole and dots mark strokes taken,
    /// so neither row can show more than 25.
    /// </summary>
    FSprite[] _parDots;
    FSprite[] _parRings;
    GButton _nextButton;
    GButton _shareButton;
    GButton _gcButton;
    GButton _zoomButton;
    GButton _retryButton;

    // Use this for initialization
    void Start() {
        Instance = this;
        // Set globally for every GoKit tween started afterwards, including the flash tweens below.
        Go.defaultEaseType = EaseType.Linear;
        Go.duplicatePropertyRule = DuplicatePropertyRuleType.RemoveRunningProperty;

        bool _isIpad = SystemInfo.deviceModel.Contains("iPad");
        bool isRetina = _isIpad;

        FutileParams fparams = new FutileParams(true, true, true, true);
        fparams.shouldLerpToNearestResolutionLevel = false;

        //base line scale on the shortest screen side to produce readable sizes
        float floatShortest = Mathf.Min(Screen.width, Screen.height);
        _screenShortest = floatShortest;

        // Grows by 0.025 per whole 80 pixels of the shortest side: 640 gives floor(8) times 0.025
        // = 0.2, 700 gives floor(8.75) = 8 so also 0.2, and a side under 80 gives 0, which scales
        // every element sized from it to nothing.
        _baseScale = (0.025f) * Mathf.Floor(_screenShortest / 80);

        float numShortest = floatShortest / 32;

        // For a shortest side of 640, numShortest is 20 and displayScale is 1 + 20 = 21.
        float displayScale = 1 + Mathf.Floor(Mathf.Max(1, Mathf.Floor(numShortest)) / 1);

        Debug.Log("RESOURCE SCALE DETECTION");
        Debug.Log("shortest screen side: " + floatShortest);
        Debug.Log("numShortest: " + numShortest);
        Debug.Log("displayScale: " + displayScale);

        // Only one resolution level is registered, so size differences between devices come from
        // _baseScale applied to each element.
        fparams.AddResolutionLevel(0.0f, 1.0f, 1.0f, string.Empty);

        // Puts the stage origin at the screen center, which is why positions here and in Update
        // are offsets from halfWidth and halfHeight.
        fparams.origin = new Vector2(0.5f, 0.5f);

        Futile.instance.Init(fparams);

        // load atlases
        Futile.atlasManager.LoadAtlas("Atlases/gui");

        // load fonts
        Futile.atlasManager.LoadFont(
            "golffont",
            "golffont" + Futile.resourceSuffix,
            "Atlases/golffont" + Futile.resourceSuffix,
            0f,
            -4f
        );

        // create stage
        _stage = Futile.stage;

        // par dot arrays
        _parDots = new FSprite[25];
        _parRings = new FSprite[25];
        // Rings and dots are created here but not added to the stage; SetPar and SetStrokes attach
        // only the ones they need.
        for (int i = 0; i < 25; i++) {
            FSprite ball = new FSprite("ball");
            FSprite ring = new FSprite("ring");
            _parDots[i] = ball;
            _parRings[i] = ring;

            ball.scale = ring.scale = _baseScale * 2;
        }

        // ball icon
        _ballIcon = new FSprite("icon_ball");
        _ballIcon.SetAnchor(1.0f, 1.0f);
        _ballIcon.scale = _baseScale;

        // dollars icon
        _refillIcon = new FSprite("dollar");
        _refillIcon.SetAnchor(1.0f, 1.0f);
        _refillIcon.scale = _baseScale;

        // dollar label
        _refills = new FLabel("golffont", string.Empty);
        _refills.color = Color.white;
        _refills.SetAnchor(1.0f, 1.0f);
        _refills.scale = _baseScale * 2;
        _refills.alpha = 0.5f;

        // balls label
        _ballsLbl = new FLabel("golffont", string.Empty);
        _ballsLbl.color = Color.white;
        _ballsLbl.SetAnchor(1.0f, 1.0f);
        _ballsLbl.SetPosition(-Futile.screen.halfWidth + 10, Futile.screen.halfHeight - 5);
        _stage.AddChild(_ballsLbl);
        _ballsLbl.scale = _baseScale * 3;
        _ballsLbl.alpha = 1.0f;
        // Calls the static setter directly; Instance was assigned at the top of Start and the
        // labels it writes were created before this call, so it does not return early.
        SetBalls(GameManager.BallsLeft());

        // hole icon
        _holeIcon = new FSprite("icon_hole");
        _holeIcon.scale = _baseScale * 0.75f;
        Debug.Log("ICON SCALE: " + _holeIcon.scale);
        _holeIcon.SetAnchor(0.0f, 1.0f);
        _stage.AddChild(_holeIcon);

        // hole label
        _holeLbl = new FLabel("golffont", string.Empty);
        _holeLbl.color = Color.white;
        _holeLbl.SetAnchor(0.0f, 1.0f);
        _stage.AddChild(_holeLbl);
        _holeLbl.scale = _baseScale * 3;
        SetHole(GameManager.HoleNumber());

        // par label
        _parLbl = new FLabel("golffont", string.Empty);
        _parLbl.color = Color.white;
        _parLbl.SetAnchor(0.0f, 1.0f);
        _parLbl.scale = _baseScale * 3;
        SetPar(GameManager.Par());

        // stroke label
        _strokeLbl = new FLabel("golffont", string.Empty);
        _strokeLbl.color = Color.white;
        _strokeLbl.SetAnchor(0.0f, 1.0f);
        _strokeLbl.scale = _baseScale * 3;
        SetStrokes((int)(GameManager.HoleShots()));

        // crosshair
        _crossHair = new FSprite("crosshair");
        _crossHair.scale = _baseScale * 2;
        _stage.AddChild(_crossHair);

        // next button
        _nextButton = new GButton("button_next", "button");
        _nextButton.scale = _baseScale * 2;
        // Each button forwards its release signal to a GameManager handler; the zoom button also
        // reports the press, and a release outside it is handled the same as a normal release.
        _nextButton.SignalRelease += GameManager.HandleNextButton;
        _stage.AddChild(_nextButton);

        // retry button
        _retryButton = new GButton("button_retry", "button");
        _retryButton.scale = _baseScale * 2;
        _retryButton.SignalRelease += GameManager.HandleRetryButton;
        _stage.AddChild(_retryButton);

        // share button
        _shareButton = new GButton("button_share", "button");
        _shareButton.scale = _baseScale * 2;
        _shareButton.SignalRelease += GameManager.HandleShareButton;
        _stage.AddChild(_shareButton);

        // gc button
        _gcButton = new GButton("googleservices", "button");
        _gcButton.scale = _baseScale * 2;
        _gcButton.SignalRelease += GameManager.HandleGameCenterButton;
        _stage.AddChild(_gcButton);

        // zoom button
        _zoomButton = new GButton("button_zoomin", "button");
        _zoomButton.scale = _baseScale * 2;
        _zoomButton.SignalPress += GameManager.HandleZoomButtonPress;
        _zoomButton.SignalRelease += GameManager.HandleZoomButtonRelease;
        _zoomButton.SignalReleaseOutside += GameManager.HandleZoomButtonRelease;
        _stage.AddChild(_zoomButton);

        // Starts with no crosshair, the end-of-hole buttons hidden and the zoom button shown.
        HideCrosshair();
        ShowButtons(false);

        // Overrides the white set above for these elements and for all par dots and rings;
        // _strokeLbl is left out because SetStrokes colors it by score.
        _shareButton.color = _nextButton.color = _gcButton.color = _ballsLbl.color = _parLbl.color =
            _holeLbl.color = _holeIcon.color = _zoomButton.color = _retryButton.color = Color.gray;
        
        foreach (FSprite sprite in _parDots) {
            sprite.color = Color.gray;
        }

        foreach (FSprite sprite in _parRings) {
            sprite.color = Color.gray;
        }

        // Runs the layout once so elements are placed before the first rendered frame.
        Update();
    }

    static public void HideCrosshair() {
        Instance._crossHair.isVisible = false;
    }

    static public void SetCrosshair(Vector2 pos) {
        // Takes a position with its origin at the bottom-left of the screen and shifts it by half
        // the screen size into the centered stage coordinates.
        Instance._crossHair.SetPosition(pos.x - Futile.screen.halfWidth, pos.y - Futile.screen.halfHeight);
        Instance._crossHair.isVisible = true;
    }

    static public void SetHole(long num) {
        if (Instance == null) { return; }
        Instance._holeLbl.text = num.ToString();
    }

    /// <summary>
    /// Shows rings for slots 0 through par-1 and detaches the rest; a ring already on the stage is
    /// not added twice. With par 4, rings 0 to 3 are shown at half alpha and rings 4 to 24 removed.
    /// </summary>
    static public void SetPar(int par) {
        if (Instance == null) { return; }
        Instance._parLbl.text = "par " + par.ToString();
        for (int i = 0; i < Instance._parRings.Count(); i++) {
            FSprite ring = Instance._parRings[i];
            ring.alpha = 0.5f;
            if (i < par) {
                if (ring.container == null) {
                    Instance._stage.AddChild(ring);
                }
            } else {
                ring.RemoveFromContainer();
            }
        }
    }

    /// <summary>
    /// The label turns green under par, white at par and red over par. Dots 0 to strokes-1 are
    /// shown, full alpha up to par and half alpha beyond: with par 3 and 5 strokes, dots 0 to 2 are
    /// opaque, 3 and 4 half transparent, and the rest removed.
    /// </summary>
    static public void SetStrokes(int strokes) {
        if (Instance == null) { return; }
        Instance._strokeLbl.text = strokes.ToString();
        if (strokes < GameManager.Par()) {
            Instance._strokeLbl.color = Color.green;
        } else if (strokes == GameManager.Par()) {
            Instance._strokeLbl.color = Color.white;
        } else if (strokes > GameManager.Par()) {
            Instance._strokeLbl.color = Color.red;
        }
        for (int i = 0; i < Instance._parDots.Count(); i++) {
            FSprite ball = Instance._parDots[i];
            if (i < strokes) {
                ball.alpha = i < GameManager.Par() ? 1.0f : 0.5f;
                if (ball.container == null) {
                    Instance._stage.AddChild(ball);
                }
            } else {
                ball.RemoveFromContainer();
            }
        }
    }

    /// <summary>
    /// Flashes the dot that lies index places past par, tweening alpha to 1 over 0.1 seconds and
    /// then back to 0.5 over 0.1 seconds. With par 3 and index 1 it flashes dot 4; an index landing
    /// past the 25-dot pool returns without effect.
    /// </summary>
    static public void FlashMinusBall(int index) {
        if (GameManager.Par() + index >= Instance._parDots.Count()) { return; }
        FSprite mball = Instance._parDots[GameManager.Par() + index];
        Debug.Log("FlashMinusBall mball: " + mball);
        TweenConfig delayConf = new TweenConfig().floatProp("alpha", 1.0f).onComplete(
            delegate(AbstractTween c) {
                TweenConfig c2 = new TweenConfig().floatProp("alpha", 0.5f);
                Go.to(mball, 0.1f, c2);
            }
        );

        Go.to(mball, 0.1f, delayConf);
    }

    /// <summary>
    /// Flashes ring index the same way, up to full alpha and back to half; indexes at or past the
    /// ring count are ignored.
    /// </summary>
    static public void FlashAddBall(int index) {
        Debug.Log("FlashAddBall index: " + index);
        if (index >= Instance._parRings.Count()) { return; }
        FSprite ring = Instance._parRings[index];
        TweenConfig delayConf = new TweenConfig().floatProp("alpha", 1.0f).onComplete(
            delegate(AbstractTween c) {
                TweenConfig c2 = new TweenConfig().floatProp("alpha", 0.5f);
                Go.to(ring, 0.1f, c2);
            }
        );

        Go.to(ring, 0.1f, delayConf);
    }

    static public void SetBalls(int balls) {
        if (Instance == null) { return; }
        // A positive count shows with a minus sign and zero or a negative count with a plus, using
        // the absolute value: 3 shows "-3", -2 shows "+2" and 0 shows "+0".
        Instance._ballsLbl.text = (balls > 0 ? "-" : "+") + Mathf.Abs(balls);
        Instance._refills.text = GameManager.Refills().ToString();
    }

    static public void ShowButtons(bool vis) {
        if (Instance == null) { return; }
        // The zoom button is shown exactly when the end-of-hole buttons are hidden; the Google
        // services button also needs an authenticated local user.
        Instance._retryButton.isVisible = Instance._shareButton.isVisible =
            Instance._nextButton.isVisible = vis;
        Instance._gcButton.isVisible = vis && Social.localUser.authenticated;
        Instance._zoomButton.isVisible = !vis;
    }

    public static void HideZoomButton() {
        Instance._zoomButton.isVisible = false;
    }

    public static void ShowZoomButton() {
        Instance._zoomButton.isVisible = true;
    }

	// Update is called once per frame
	void Update () {
        // Layout runs every frame, so positions follow changes in screen size and in label text
        // width; the hole label sits to the right of the hole icon.
        _holeIcon.SetPosition(-Futile.screen.halfWidth, Futile.screen.halfHeight - (20 * _baseScale));
        _holeLbl.SetPosition(_holeIcon.x + _holeIcon.width, _holeIcon.y - (_baseScale * 20));
        _ballsLbl.SetPosition(Futile.screen.halfWidth - (40 * _baseScale), Futile.screen.halfHeight - (_baseScale * 20));
        // The icon sits left of the balls label by the label's scaled text width, so it moves as
        // the digit count changes.
        _ballIcon.SetPosition(_ballsLbl.x - (_ballsLbl.textRect.width * _ballsLbl.scale), _ballsLbl.y + (_ballIcon.height / 8));
        _refills.SetPosition(_ballsLbl.x, _ballsLbl.y - (_ballsLbl.textRect.height * _ballsLbl.scale));
        _refillIcon.SetPosition(_refills.x - (_refills.textRect.width * _refills.scale), _refills.y + (_refillIcon.height / 20));

        for (int i = 0; i < _parRings.Count(); i++) {
            FSprite ring = _parRings[i];
            if (ring.container != null) {
                // Slot i sits one ring width in from the left edge plus i widths: with ring width
                // 20 and halfWidth 400, ring 0 is at -380 and ring 2 at -340. Dots use the same
                // formula, so each dot lands on the ring of the same index.
                ring.SetPosition(-Futile.screen.halfWidth + (ring.width) + (i * ring.width), 
                    _holeIcon.y - _holeIcon.height - (ring.height * 0.75f));
            }
        }

        for (int i = 0; i < _parDots.Count(); i++) {
            FSprite dot = _parDots[i];
            if (dot.container != null) {
                dot.SetPosition(-Futile.screen.halfWidth + (dot.width) + (i * dot.width),
                    _holeIcon.y - _holeIcon.height - (dot.height * 0.75f));
            }
        }

        // Buttons are spread around the center in multiples of the next button's scaled width:
        // next at +2, retry at +0.6, share at -0.6 and the Google services button at -2.
        _nextButton.SetPosition(_nextButton.width * _nextButton.scale * 2,
            -Futile.screen.halfHeight + (_nextButton.height * _nextButton.scale * 0.75f));
        _retryButton.SetPosition(_retryButton.width * _retryButton.scale * 0.6f,
            -Futile.screen.halfHeight + (_retryButton.height * _retryButton.scale * 0.75f));
        _shareButton.SetPosition(-_nextButton.width * _nextButton.scale * 0.6f,
            _nextButton.y);
        _gcButton.SetPosition(-_nextButton.width * _nextButton.scale * 2,
            _nextButton.y);

        // Shifts the three remaining buttons by the retry x, so retry lands at 0, next at +1.4 and
        // share at -1.2 widths. The base positions are recomputed above every frame, so the shift
        // does not accumulate.
        if (!_gcButton.isVisible) {
            // gc button hidden, left align
            float buttonX = _retryButton.x;
            _nextButton.x -= buttonX;
            _shareButton.x -= buttonX;
            _retryButton.x -= buttonX;
        }
        // Placed half its scaled size in from the bottom-left corner of the screen.
        _zoomButton.SetPosition(-Futile.screen.halfWidth + (_zoomButton.width * _zoomButton.scale * 0.5f),
            -Futile.screen.halfHeight + (_zoomButton.height * _zoomButton.scale * 0.5f));
	}
}
