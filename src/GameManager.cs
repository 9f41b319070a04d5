/*
 * Runs a procedurally built mini-golf game. Each hole is assembled from tee, play and hole prefabs
 * chosen after seeding the random source from the hole number, then a physics ball is shot by
 * dragging and the result is scored against a par derived from piece difficulties. Start fills the
 * prefab pools and loads saved progress, then the pair ClearHole(false) and NextHole rebuilds the
 * current hole; resets and cloud loads reuse the same pair. Update handles input, resting,
 * falling, holing and the gradual ball-count changes, and LateUpdate places the orthographic
 * camera. Finishing a hole snapshots the result into the _c fields used by sharing and retry, then
 * saves to PlayerPrefs and a Google Play Games slot with a checksum, and cloud data replaces local
 * progress only when it is further along.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Static accessors and button handlers reach the running object through _instance, which Start
/// assigns, so they need Start to have run.
/// </summary>
public class GameManager : MonoBehaviour, OnStateLoadedListener
{
    public const bool DEBUG_BUILD = false;

    /// <summary>
    /// Smallest course footprint in world units; minCourseDiag below derives the base camera span
    /// from it.
    /// </summary>
    private const int minCourseWidth = 100;
    private const int minCourseHeight = 100;

    public static GameManager _instance;

    /// <summary>
    /// Counts of consecutively numbered tee, hole and play prefabs found by Start and logged there.
    /// </summary>
    private int _numTeePieces;
    private int _numHolePieces;
    private int _numPlayPieces;

    /// <summary>
    /// Sum of PieceDifficulty over the current hole's pieces, recomputed in NextHole; Par is
    /// derived from it.
    /// </summary>
    private int _diffSum;

    private List<GameObject> _pieces = new List<GameObject>();
    /// <summary>
    /// The camera sits 10 units above camPos; UpdateCamera pitches it 45 degrees and yaws it by
    /// _camRotY, and the shot force in Update is turned to match that yaw.
    /// </summary>
    private Vector3 camOffset = new Vector3(0f, 10f, 0f);
    private Vector3 camPos;
    private float _camRotY = -45f;
    /// <summary>
    /// _easedDragMag widens or narrows the camera span while a drag is held and relaxes to zero
    /// afterwards; _zoomTarget is the course diagonal used by the zoomed-out view.
    /// </summary>
    private float _easedDragMag = 0f;
    private float _easedZoomTarget = 0f;
    private float _zoomTarget = 0f;
    private bool _zoomedOut = false;

    /// <summary>
    /// Seed used for hole 1 only; every other hole seeds with 101 times the hole number squared.
    /// </summary>
    [Range(0f, 1000f)]
    private int Hole1Seed = 436;

    private long _holeNumber = 1;
    private long _holeShots;
    private long _totalShots;
    private int _ballsLeft;

    private int _refills;
    /// <summary>
    /// Number of pieces NextHole builds; _backtrackLength is how many pieces SpawnNewPiece removes
    /// after an overlap, and it grows with repeated overlaps.
    /// </summary>
    private int _targetPieceLength = 5;
    private int _backtrackLength = 1;
    /// <summary>
    /// Snapshot of the finished hole taken by ClearHole(true) before the counters advance; sharing
    /// reads it for the message and RetryHole restores from it.
    /// </summary>
    private long _cHoleNumber;
    private long _cHoleShots;
    private int _cPar;
    private int _cBallsLeft;
    /// <summary>
    /// Highest piece difficulty, 0 to 3, that NextHole allows for the current hole.
    /// </summary>
    private int _diffCap;

    /// <summary>
    /// True from ClearHole until the next NextHole; while set, Update skips shooting and scoring
    /// and further ClearHole calls return at once.
    /// </summary>
    private bool _cleared;

    public GameObject _ball;
    public GameObject _ballOverlay;
    public GameObject _readyFlash;
    /// <summary>
    /// Ball position at the last shot; a ball that falls more than 100 units below the hole piece
    /// is put back here.
    /// </summary>
    private Vector3 _lastShotPosition = new Vector3();
    private GameObject _ballShadow;
    /// <summary>
    /// Union of every piece collider, built in SpawnBall; its center is the zoomed-out camera
    /// target.
    /// </summary>
    private Bounds _courseBounds;
    List<GameObject> _guideBalls = new List<GameObject>();

    /// <summary>
    /// Frame counter; pending bonus and penalty balls are applied only on every 20th frame so the
    /// count changes one ball at a time.
    /// </summary>
    private int _tick;

    /// <summary>
    /// About 141.4 for the 100 by 100 minimum; it is the base span the camera frames before drag or
    /// zoom adjustments.
    /// </summary>
    float minCourseDiag = Mathf.Sqrt((minCourseWidth * minCourseWidth) + (minCourseHeight * minCourseHeight));

    [Range(0f, 1f)] public float ColorSpeed = 0.05f;
    /// <summary>
    /// Initial gray gradient applied in Start; UpdateColors replaces it with hue-based colors for
    /// each hole.
    /// </summary>
    private Color _bgTopColor = new Color(0.4823529f, 0.4823529f, 0.4823529f);
    private Color _bgBotColor = new Color(0.8313726f, 0.8313726f, 0.8313726f);

    GameObject _bgQuad;
    public Light ColorLight;
    Light _light;
    float _rHue;

    /// <summary>
    /// Hue offsets in degrees with saturation and lightness for each colored part; UpdateColors
    /// adds one random base hue to every angle.
    /// </summary>
    [Range(0f, 360f)] public float BGTopAngle = 0f;
    [Range(0f, 5f)]   public float BGTopSat;
    [Range(0f, 5f)]   public float BGTopLum;

    [Range(0f, 360f)] public float BGBotAngle = 0f;
    [Range(0f, 5f)]   public float BGBotSat = 0.3f;
    [Range(0f, 5f)]   public float BGBotLum = 0.3f;

    [Range(0f, 360f)] public float GroundAngle = 0f;
    [Range(0f, 5f)]   private float GroundSat = 1.1f;
    [Range(0f, 5f)]   private float GroundLum = 0.5f;

    [Range(0f, 360f)] private float BumperAngle = 0f;
    [Range(0f, 5f)]   public float BumperSat = 0.96f;
    [Range(0f, 5f)]   public float BumperLum = 0.96f;

    public int JumpToHole = 0;

    /// <summary>
    /// Ball position read from the save; any nonzero value makes SpawnBall place the ball there
    /// instead of at the tee, and it is zeroed once used.
    /// </summary>
    private Vector3 _savedBallPos = Vector3.zero;

    /// <summary>
    /// Recorded positions and the markers DrawHistory creates for them; NextHole destroys the
    /// markers and clears both lists.
    /// </summary>
    private List<Vector3> _posHist = new List<Vector3>();
    private List<GameObject> _onions = new List<GameObject>();

    /// <summary>
    /// When set, the next time the ball comes to rest the ready sound is skipped; the flag is
    /// cleared at every rest.
    /// </summary>
    private bool _lastBallLost;

    private float _screenDiag;
    /// <summary>
    /// _forceScale turns drag pixels into force units and is recomputed each frame from
    /// FGui._baseScale; _ignoreTouch drops a press that began at the screen edge until the button
    /// is released.
    /// </summary>
    private float _forceScale;
    private bool _ignoreTouch;
    private int _debugTaps;
    /// <summary>
    /// An x of float.MinValue means no drag is in progress; a drag stores its press position here.
    /// </summary>
    private Vector3 _mouseStart = new Vector3(float.MinValue, float.MinValue, float.MinValue);

    /// <summary>
    /// Starts 300,000,000 ticks, which is 30 seconds, in the past.
    /// </summary>
    private long _lastVideoTime = DateTime.UtcNow.Ticks - 300000000L;
    private long _lastVideoHole = 7L;

    /// <summary>
    /// Order matters here: the prefab pools must be filled before Load and NextHole build a hole,
    /// and the background quad must exist before UpdateColors recolors it.
    /// </summary>
    void Start()
    {
        ImmersiveMode.AddCurrentActivity();

        string gamestr = string.Empty;

        _instance = this;
        Application.targetFrameRate = 60;

        // Pools are indexed by PieceDifficulty, so every piece difficulty must be 0 to 3. Prefabs
        // are probed as tee001, tee002 and so on, and loading stops at the first missing number,
        // so a gap hides every later piece.
        _teeDiffPool = new List<GameObject>[4];
        int idx = 1;
        GameObject piece = (GameObject)Resources.Load("Prefabs/Course/tee" + idx.ToString("D3"));
        while(piece != null)
        {
            int diff = CoursePiece.PieceDifficulty(piece);

            if(_teeDiffPool[diff] == null)
            {
                _teeDiffPool[diff] = new List<GameObject>();
            }
            _teeDiffPool[diff].Add(piece);

            idx++;
            piece = (GameObject)Resources.Load("Prefabs/Course/tee" + idx.ToString("D3"));
        }
		// idx is one past the last loaded number, so idx - 1 is the count found.
		_numTeePieces = idx - 1;
		Debug.Log("_numTeePieces: " + _numTeePieces);

		_holeDiffPool = new List<GameObject>[4];
        idx = 1;
        piece = (GameObject)Resources.Load("Prefabs/Course/hole" + idx.ToString("D3"));
        while(piece != null)
        {
            int diff = CoursePiece.PieceDifficulty(piece);
            
            if(_holeDiffPool[diff] == null)
            {
                _holeDiffPool[diff] = new List<GameObject>();
            }
            _holeDiffPool[diff].Add(piece);
            
            idx++;
            piece = (GameObject)Resources.Load("Prefabs/Course/hole" + idx.ToString("D3"));
        }
        _numHolePieces = idx - 1;
        Debug.Log("_numHolePieces: " + _numHolePieces);

		_playDiffPool = new List<GameObject>[4];
		idx = 1;
		piece = (GameObject)Resources.Load("Prefabs/Course/play" + idx.ToString("D3"));
		while(piece != null)
		{
			int diff = CoursePiece.PieceDifficulty(piece);
			
			if(_playDiffPool[diff] == null)
			{
				_playDiffPool[diff] = new List<GameObject>();
			}
			_playDiffPool[diff].Add(piece);
			
			idx++;
			piece = (GameObject)Resources.Load("Prefabs/Course/play" + idx.ToString("D3"));
		}
		_numPlayPieces = idx - 1;
		Debug.Log("_numPlayPieces: " + _numPlayPieces);

		// Background quad with its collider removed so it takes no part in raycasts or ball
		// physics; it is kept hidden and placed on the Water layer.
		_bgQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
		Destroy(_bgQuad.GetComponent<MeshCollider>());
        ChangeBgColors(_bgTopColor, _bgBotColor);
        _bgQuad.renderer.castShadows = false;
        _bgQuad.renderer.receiveShadows = false;
        _bgQuad.renderer.enabled = false;
        _bgQuad.layer = LayerMask.NameToLayer("Water");

        Debug.Log("Screen Size: " + Screen.width + " x " + Screen.height);
        // Screen diagonal in pixels; a 1080 by 1920 screen gives about 2203.
        _screenDiag = Mathf.Sqrt((Screen.width * Screen.width) + Screen.height * Screen.height);
        Debug.Log("Screen Diag: " + _screenDiag);

        // Load restores counters and any saved ball spot, ClearHole(false) marks the state cleared
        // without scoring, and NextHole builds the hole for the loaded number.
        Load();
        ClearHole(false);
        NextHole();

        PlayGamesPlatform.Activate();
        gameObject.AddComponent("NBAnalyticsManager");

        // CloudManager reports changed cloud data by passing a PlayerPrefs key to
        // HandleCloudChange.
        CloudManager.Init(HandleCloudChange);
        
        Social.localUser.Authenticate (
            (bool success) => {
                if(success){
                }
            }
        );

		VungleManager.Init();

		// Check if rewarded ads are supported
		if (Advertisement.isSupported) {
			Advertisement.allowPrecache = true;
			Advertisement.Initialize("UNITY_ADS_GAME_ID",false);
		} else {
			Debug.Log("Platform not supported");
		}

        UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
    }

    /// <summary>
    /// These static accessors read the live instance directly.
    /// </summary>
    public static long HoleNumber()
    {
        return _instance._holeNumber;
    }

    public static long HoleShots()
    {
        return _instance._holeShots;
    }

    public static long TotalShots()
    {
        return _instance._totalShots;
    }

    public static int BallsLeft()
    {
        return _instance._ballsLeft;
    }

    public static int Par()
    {
		// Par grows by one per 4 difficulty points using integer division and is capped at 16: a
		// diffSum of 10 gives 3 + 2 = 5, and a diffSum of 0 gives 3.
		if(_instance._pieces == null)
		{
			return 0;
		}
		return Mathf.Min(16, 3 + _instance._diffSum/4);
    }

    /// <summary>
    /// Each call either places the tee, appends one play or hole piece, or backtracks after an
    /// overlap, so NextHole calls it repeatedly until the count reaches _targetPieceLength. All
    /// choices draw from RXRandom after NextHole has seeded it for the hole.
    /// </summary>
    private void SpawnNewPiece()
    {
        if(_pieces.Count == 0)
        {
			// Random difficulty up to the cap; an empty tee bucket falls back to difficulty 0,
			// which therefore needs at least one tee.
			int curDiff = RXRandom.Range(0, _diffCap+1);
			if(_teeDiffPool[curDiff] == null || _teeDiffPool[curDiff].Count == 0)
			{
				curDiff = 0;
			}
			int teeIdx = RXRandom.Int() % _teeDiffPool[curDiff].Count;
            GameObject prefab = _teeDiffPool[curDiff][teeIdx];

            GameObject obj = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
            obj.AddComponent<CoursePiece>();
			// Spins the tee about the origin by a multiple of 45 degrees so holes start in
			// different directions.
			obj.transform.RotateAround(Vector3.zero, Vector3.up, (RXRandom.Int() % 8) * 45f);

            _pieces.Add(obj);
            return;
        }
        if(_pieces.Count < _targetPieceLength)
        {
            GameObject obj = null;

           bool intersects = false; 
            CoursePiece lastPiece = _pieces.Last().GetComponent<CoursePiece>();
            if(lastPiece == null)
            {
                throw new System.Exception("lastPiece is NULL!");
            }
            
            // Play and hole buckets have no fallback, so each difficulty the cap can reach needs
            // at least one play and one hole prefab.
            int curDiff = RXRandom.Range(0, _diffCap+1);
            int playIdx = RXRandom.Int() % _playDiffPool[curDiff].Count;
            GameObject prefab = _playDiffPool[curDiff][playIdx];
            // The last slot takes a hole piece instead: with a target of 6, the tee is first,
            // pieces two to five are play pieces and the sixth is a hole.
            if(_pieces.Count == _targetPieceLength-1)
            {
                prefab = _holeDiffPool[curDiff][RXRandom.Int() % _holeDiffPool[curDiff].Count];
            }
            
            obj = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
            obj.AddComponent<CoursePiece>();
            
            CoursePiece piece = obj.GetComponent<CoursePiece>();
            
            // Aligns the new piece: take the previous piece's yaw, turn so its Enter marker faces
            // opposite the previous Exit marker (the -180), then shift it so Enter lands exactly
            // on Exit.
            obj.transform.Rotate(Vector3.up, lastPiece.transform.localEulerAngles.y);
            obj.transform.Rotate(Vector3.up, lastPiece.Exit.localEulerAngles.y - piece.Enter.localEulerAngles.y - 180);
            obj.transform.position = lastPiece.Exit.position;
            
            Vector3 offset = piece.Enter.position - obj.transform.position;
            obj.transform.position = obj.transform.position - offset;
            
            // The overlap test compares collider bounds with every corner rounded up to a whole
            // unit; the previous piece is skipped because it touches the new one at the joint.
            Collider col = obj.GetComponentInChildren<Collider>();
            Bounds bounds1 = col.bounds;
            bounds1.min = new Vector3(Mathf.Ceil(bounds1.min.x), Mathf.Ceil(bounds1.min.y), Mathf.Ceil(bounds1.min.z));
            bounds1.max = new Vector3(Mathf.Ceil(bounds1.max.x), Mathf.Ceil(bounds1.max.y), Mathf.Ceil(bounds1.max.z));
            
            for(int i=0; i<_pieces.Count; i++)
            {
                GameObject thisObj = _pieces[i];
                
                Collider thisCol = thisObj.GetComponentInChildren<Collider>();
                Bounds bounds2 = thisCol.bounds;
                bounds2.min = new Vector3(Mathf.Ceil(bounds2.min.x), Mathf.Ceil(bounds2.min.y), Mathf.Ceil(bounds2.min.z));
                bounds2.max = new Vector3(Mathf.Ceil(bounds2.max.x), Mathf.Ceil(bounds2.max.y), Mathf.Ceil(bounds2.max.z));

                if(  thisObj != lastPiece.gameObject
                     && bounds1.Intersects(bounds2) )
                {
                    intersects = true;
                    
                    Destroy(obj);
                    break;
                }
            }
            // On overlap the candidate is dropped and up to _backtrackLength pieces are removed,
            // never the tee. Consecutive overlaps widen the backtrack by 2 (1, 3, 5 and so on) so
            // the layout retreats further from a dead end; falling back to the tee resets it to 1,
            // and each successful placement narrows it by 1.
            if(intersects)
            {
                for(int i=0; i<_backtrackLength; i++)
                {
                    if(_pieces.Count > 1)
                    {
                        GameObject newLast = _pieces[_pieces.Count-1];
                        _pieces.RemoveAt(_pieces.Count-1);
                        Destroy(newLast);
                    }
                }
                if(_pieces.Count == 1)
                {
                    _backtrackLength = 1;
                }
                else
                {
                    _backtrackLength += 2;
                }
            }
            else
            {
                _pieces.Add(obj);
                
                if(_backtrackLength > 1)
                {
                    _backtrackLength--;
                }
            }
            
            UpdateCamera();
        }
    }
    
    /// <summary>
    /// Real nth root that keeps the sign for odd roots: Root(-8, 3) is -2, whereas Math.Pow with a
    /// negative base and a fractional exponent returns NaN.
    /// </summary>
    private double Root(double x, double root)
    {
        if (x < 0 && root % 2 == 1)
        {
            return -System.Math.Pow (-x, 1.0 / root);
        }
        return System.Math.Pow (x, 1.0 / root);
    }

	/// <summary>
	/// Prefab buckets indexed by difficulty 0 to 3, filled in Start; a bucket stays null if no
	/// prefab has that difficulty.
	/// </summary>
	private List<GameObject>[] _playDiffPool;
	private List<GameObject>[] _holeDiffPool;
	private List<GameObject>[] _teeDiffPool;
    /// <summary>
    /// Rebuilds the whole hole for _holeNumber: removes the previous pieces, ball and helpers,
    /// reseeds, builds pieces, spawns the ball, computes par and recolors. Callers that replay or
    /// restore a hole set _holeNumber first, since the seed comes from it.
    /// </summary>
    public void NextHole()
    {
        for(int i=0; i<_onions.Count; i++)
        {
            DestroyImmediate(_onions[i]);
        }
        _onions.Clear();
        _posHist.Clear();


        FGui.ShowButtons(false);
        ImmersiveMode.AddCurrentActivity();

		FGui.SetBalls(_ballsLeft);
		FGui.SetStrokes((int)_holeShots);

        // Seed is 101 * h * h in int arithmetic: hole 2 gives 404 and hole 10 gives 10100; beyond
        // about hole 4600 the product leaves int range and wraps.
        int seed = 101 * (int)_holeNumber * (int)_holeNumber;
        if(_holeNumber == 1)
        {
            seed = Hole1Seed;
        }
		Debug.Log("SEED=" + seed);
		RXRandom.SetSeed(seed);

        _diffSum = 0;

        int min = 6;
        int max = 20;
        // The upper bound grows by one per 100 holes from 6 up to 20, so below hole 100 both
        // bounds are 6; hole 1 is forced to 4 pieces.
        int len = (int)Math.Min(min + (_holeNumber/100), max);
		_targetPieceLength = RXRandom.Range(min, len);
        if(_holeNumber == 1)
        {
            _targetPieceLength = 4;
        }
		Debug.Log("COURSE LENGTH: " + _targetPieceLength);

        int cfloor = 0;
        int cceil = 3;
        
        // The difficulty cap follows the cube root of (hole + 15) over the cube root of 37: about
        // 0.76 at hole 1, about 1 near hole 22, about 2 near hole 281 and about 3 near hole 984;
        // truncation and the clamp keep it between 0 and 3.
        double hDiff = Root(_holeNumber+15, 3) / Root(37,3);
        Debug.Log("hDiff: " + hDiff);

        int curDiffMax = (int)Math.Max(cfloor, hDiff);
        Debug.Log("curDiffMax: " + curDiffMax);

        curDiffMax = (int)Math.Min(cceil, curDiffMax);

        _diffCap = curDiffMax;
        Debug.Log("DIFFICULTY CAP: " + _diffCap);
        
        FGui.SetHole(_holeNumber);

        // Everything from the previous hole is destroyed first, and _ball must end up null for
        // SpawnBall to run below.
        for(int i=0; i<_pieces.Count; i++)
        {
            Destroy(_pieces[i]);
        }
        _pieces.Clear();

        if(_ball != null)
        {
            Destroy(_ball);
        }
        if(_ballOverlay != null)
        {
            Destroy(_ballOverlay);
        }
        if(_readyFlash != null)
        {
            Destroy(_readyFlash);
        }
        _ball = null;
        if(_ballShadow != null)
        {
            Destroy(_ballShadow);
        }
        _ballShadow = null;
        foreach(GameObject obj in _guideBalls)
        {
            Destroy(obj);
        }
        _guideBalls.Clear();
        _courseBounds = new Bounds();

        // SpawnNewPiece can also remove pieces, so this loop runs until the count settles at the
        // target rather than a fixed number of times.
        while(_pieces.Count < _targetPieceLength)
        {
            SpawnNewPiece();
        }

        if(_pieces.Count == _targetPieceLength && _ball == null)
        {
            SpawnBall();
        }

		// Summed only after backtracking has finished, so removed pieces do not count toward par.
		foreach(GameObject obj in _pieces)
		{
		    _diffSum += CoursePiece.PieceDifficulty(obj);
		}
		Debug.Log("DIFF SUM: " + _diffSum);
        
        FGui.SetPar(GameManager.Par());
        
        UpdateColors();
        
        // Clearing _cleared re-enables shooting, and the camera restarts from the origin where the
        // tee sits and eases toward the ball.
        _cleared = false;
        
        _zoomedOut = false;
        camPos = Vector3.zero;
    }

    /// <summary>
    /// Key for a world position rounded to two decimals, so vertices of two pieces that meet at the
    /// same point give equal keys.
    /// </summary>
    private string hshV3(Vector3 vert)
    {
        return vert.x.ToString("F2") + "," + vert.y.ToString("F2") + "," + vert.z.ToString("F2");
    }
    private int hshV3int(Vector3 vert)
    {
        return (int)(vert.x*100) * 100000000 + (int)(vert.y*100) * 100000 + (int)(vert.z*100) * 100;
    }

	/// <summary>
	/// Hides faces shared between neighboring pieces, then creates the ball and its helpers and
	/// measures the course for the camera. Pairs involving a piece whose name starts with play082
	/// are left untouched.
	/// </summary>
	private void SpawnBall()
	{
        for(int i=1; i<_pieces.Count; i++)
        {
            GameObject piece1 = _pieces[i-1];
            GameObject piece2 = _pieces[i];

            if(piece1.name.StartsWith("play082") || piece2.name.StartsWith("play082"))
            {
                continue;
            }

            MeshFilter mesh1 = piece1.GetComponentInChildren<MeshFilter>();
            MeshFilter mesh2 = piece2.GetComponentInChildren<MeshFilter>();

            // Sets of rounded world vertex positions for each piece of the adjacent pair.
            Dictionary<string, int> hshDic1 = new Dictionary<string, int>();
            Dictionary<string, int> hshDic2 = new Dictionary<string, int>();
            for(int j=0; j<mesh1.mesh.vertices.Length; j++)
            {
                Vector3 vert = mesh1.transform.TransformPoint(mesh1.mesh.vertices[j]);
                hshDic1[hshV3(vert)] = 1;
            }
            for(int j=0; j<mesh2.mesh.vertices.Length; j++)
            {
                Vector3 vert = mesh2.transform.TransformPoint(mesh2.mesh.vertices[j]);
                hshDic2[hshV3(vert)] = 1;
            }
            
            // A triangle is hidden when all three corners also exist in the neighbor's set; the
            // inner loop stops at the first miss, so three hits means all matched. Setting its
            // indices to 0, 0, 0 leaves a degenerate triangle that draws nothing while the index
            // count stays the same.
            for(int j=0; j<mesh1.mesh.subMeshCount; j++)
            {
                int[] tris = mesh1.mesh.GetTriangles(j);
                for(int k=0; k+2<tris.Length; k+=3)
                {
                    int hits = 0;
                    for(int l=0; l<3; l++)
                    {
                        Vector3 vert = mesh1.transform.TransformPoint(mesh1.mesh.vertices[tris[k+l]]);
                        bool hit = hshDic2.ContainsKey(hshV3(vert));

                        if(hit)
                        {
                            hits++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    if(hits > 2)
                    {
                        tris[k] = 0;
                        tris[k+1] = 0;
                        tris[k+2] = 0;
                    }
                }
                mesh1.mesh.SetTriangles(tris, j);
            }

            for(int j=0; j<mesh2.mesh.subMeshCount; j++)
            {
                int[] tris = mesh2.mesh.GetTriangles(j);
                for(int k=0; k+2<tris.Length; k+=3)
                {
                    int hits = 0;
                    for(int l=0; l<3; l++)
                    {
                        Vector3 vert = mesh2.transform.TransformPoint(mesh2.mesh.vertices[tris[k+l]]);
                        bool hit = hshDic1.ContainsKey(hshV3(vert));
                        
                        if(hit)
                        {
                            hits++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    if(hits > 2)
                    {
                        tris[k] = 0;
                        tris[k+1] = 0;
                        tris[k+2] = 0;
                    }
                }
                mesh2.mesh.SetTriangles(tris, j);
            }
        }

		// New balls drop from 5 units above the origin where the tee is placed. A saved resting
		// spot is used instead when a ray 1.1 units down still finds ground there; otherwise the
		// ball goes back to the start and is woken to fall.
		GameObject ballPrefab = (GameObject)Resources.Load("Prefabs/Ball");
		_ball = (GameObject)Instantiate(ballPrefab, new Vector3(0f,5f,0f), Quaternion.identity);
        if(_savedBallPos != Vector3.zero)
        {
            _ball.transform.position = _savedBallPos;
            _ball.rigidbody.Sleep();
            _savedBallPos = Vector3.zero;
            
            camPos = _savedBallPos;
            
            if(!Physics.Raycast(_ball.transform.position, Vector3.down, 1.1f))
            {
                _ball.transform.position = new Vector3(0f,5f,0f);
                _ball.rigidbody.WakeUp();
                
                camPos = _ball.transform.position;
            }
        }
        _ballOverlay = (GameObject)Instantiate(Resources.Load("Prefabs/Onion"), _ball.transform.position, Quaternion.identity);
        _readyFlash = (GameObject)Instantiate(Resources.Load("Prefabs/ReadyBall"), _ball.transform.position, Quaternion.identity);
        _readyFlash.renderer.enabled = false;
        // Zero sleep thresholds stop the physics engine from sleeping the ball on its own, leaving
        // the rest decision to Update.
        _ball.rigidbody.sleepVelocity = 0;
        _ball.rigidbody.sleepAngularVelocity = 0;
		_ball.renderer.material.color = Color.white;
		
        GameObject shadowPrefab = (GameObject)Resources.Load("Prefabs/BlobShadow");
        _ballShadow = (GameObject)Instantiate(shadowPrefab);
        _ballShadow.transform.position = _ball.transform.position;
        
        GameObject guidePrefab = (GameObject)Resources.Load("Prefabs/Guide");
        // Twenty aim markers hidden until a drag; alpha falls 0.05 per marker from 1.0 to 0.05,
        // colors alternate white and dark gray, and each is scaled by 0.75 with its height halved
        // again.
        int numGuides = 20;
        for(int guideNum=0; guideNum<numGuides; guideNum++)
        {
            GameObject guideObj = (GameObject)Instantiate(guidePrefab, new Vector3(0f,5f,0f), Quaternion.identity);
            guideObj.renderer.enabled = false;
            
            float a = 1.0f - (guideNum * 0.05f);
            if(guideNum % 2 == 0)
            {
                guideObj.renderer.material.color = new Color(1f,1f,1f, a);
            }
            else
            {
                guideObj.renderer.material.color = new Color(0.25f,0.25f,0.25f, a);
            }
			float s = 0.75f;
            guideObj.transform.localScale = new Vector3(s * guideObj.transform.localScale.x, s * guideObj.transform.localScale.y / 2, s * guideObj.transform.localScale.z);
            
            _guideBalls.Add(guideObj);
        }
		
        // A default Bounds is a zero-size box at the origin, so the origin is always inside the
        // union.
        _courseBounds = new Bounds();
        
        for(int i=0; i<_pieces.Count; i++)
        {
            GameObject obj = _pieces[i];
            Collider col = obj.GetComponentInChildren<Collider>();
            _courseBounds.Encapsulate(col.bounds);
        }
        
        // Course diagonal on the ground plane: an 80 by 60 spread gives 100. It becomes the
        // zoomed-out camera span.
        float width = _courseBounds.max.x - _courseBounds.min.x;
        float height = _courseBounds.max.z - _courseBounds.min.z;
        float courseDiag = Mathf.Sqrt((width*width) + (height*height));
        
        _zoomTarget = courseDiag;
        _easedZoomTarget = minCourseDiag;
        
        camPos = _ball.transform.position;
    }

    /// <summary>
    /// Applies one pending bonus ball; Update calls it every 20th frame while _addBalls is
    /// positive. The flash index after the decrement is Par - remaining - 1, so par 5 with 3 bonus
    /// balls flashes 2, 3 and 4. The 50, 100 and 200 ball achievements are checked on every add.
    /// </summary>
    private void AddBall()
    {
        _ballsLeft++;
        
        FGui.SetBalls(_ballsLeft);
        _addBalls--;
        FSoundManager.PlaySound("hole_complete");

		FGui.FlashAddBall(Par() - _addBalls - 1);

        _inARow++;

        _lastBallCountChange = DateTime.Now.Ticks;

        if(_ballsLeft >= 50)
        {
            NBUtils.AwardAchievement("enthusiast");
        }
        if(_ballsLeft >= 100)
        {
            NBUtils.AwardAchievement("pro");
        }
        if(_ballsLeft >= 200)
        {
            NBUtils.AwardAchievement("legend");
        }
    }
    
    /// <summary>
    /// Takes one pending penalty ball per call; the sound's pitch drops 0.2 per ball already
    /// changed in this run and stops at 0.5, giving 1.0, 0.8, 0.6, then 0.5.
    /// </summary>
    private void MinusBall()
    {
        _ballsLeft--;
        _minusBalls--;
        FSoundManager.PlaySound("lose_ball", 1f, Mathf.Max(1f - (0.2f * _inARow), 0.5f));
		FGui.FlashMinusBall(_inARow);

        _inARow++;

        FGui.SetBalls(_ballsLeft);

        _lastBallCountChange = DateTime.Now.Ticks;
    }

    /// <summary>
    /// Balls still to be granted or taken after a hole; _inARow counts them as they play out for
    /// the flash and pitch, and is reset when the ball drops in.
    /// </summary>
    private int _addBalls;
    private int _minusBalls;
    private int _inARow;
    private long _lastBallCountChange;
    private long _lastHistRecordTime;
    public static void HandleJumpAlert(int bIndex, string input)
    {
        int x;
    }

    /// <summary>
    /// Places a flattened white marker at every recorded position in _posHist; NextHole destroys
    /// them.
    /// </summary>
    void DrawHistory()
    {
        GameObject guidePrefab = (GameObject)Resources.Load("Prefabs/Guide");
        for(int i=0; i<_posHist.Count; i++)
        {
            GameObject onion = (GameObject)Instantiate(guidePrefab, _posHist[i], Quaternion.identity);
            onion.transform.localScale = new Vector3(1, 0.1f, 1);
            onion.renderer.material.color = new Color(1,1,1,1f);
            _onions.Add(onion);
        }
    }
    
    /// <summary>
    /// Per-frame order: pending ball changes, keyboard shortcuts, helper positions, then, unless
    /// the hole is cleared, rest detection, shot input, falling and hole detection. Shooting relies
    /// on the rest step, which is what sets the velocity to exactly zero.
    /// </summary>
    void Update()
    {        
        if(_addBalls > 0 && _tick % 20 == 0)
        {
            AddBall();
        }
        if(_minusBalls > 0 && _tick % 20 == 0)
        {
            MinusBall();
        }
        _tick++;
        
        // Keyboard shortcuts fire every frame while held: r scores the hole as cleared and moves
        // on, j in the editor jumps to JumpToHole, and 0 resets the whole game.
        if(Input.GetKey("r"))
        {
            ClearHole(true);
            NextHole();
        }
        else if(Input.GetKey("j") && Application.isEditor)
        {
            _holeNumber = JumpToHole;
            _holeShots = 0;
            ClearHole(false);
            NextHole();
        }
        else if(Input.GetKey("0"))
        {
            ResetGame();
        }

        if(_ballShadow != null)
        {
            _ballShadow.transform.position = _ball.transform.position;
        }
        if(_ballOverlay != null)
        {
            _ballOverlay.transform.position = _ball.transform.position;
            _ballOverlay.transform.localScale = _ball.transform.localScale;
        }

        // Nothing below runs once the hole is cleared, so shots and scoring stop until NextHole.
        if(_cleared)
        {
            return;
        }

        // The ready flash starts at size 3, shrinks 0.25 per frame and hides once it is no longer
        // above 2, about four frames later.
        if(_readyFlash != null)
        {
            if(_readyFlash.transform.localScale.x > 2f)
            {
                _readyFlash.transform.localScale = new Vector3(_readyFlash.transform.localScale.x - 0.25f,
                                                               _readyFlash.transform.localScale.y - 0.25f,
                                                               _readyFlash.transform.localScale.z - 0.25f);
            }
            else if(_readyFlash != null)
            {
                _readyFlash.renderer.enabled = false;
            }
        }

        if(_ball != null)
        {
            // A slow ball, speed up to 0.4, with ground within 1.1 units below is stopped and put
            // to sleep, which makes it shootable. It keeps rolling only while it is inside the
            // last piece's collider bounds and below that piece's origin.
            if(_ball.rigidbody.velocity.magnitude > 0f)
            {
                if(_ball.rigidbody.velocity.magnitude <= 0.4f && Physics.Raycast(_ball.transform.position, Vector3.down, 1.1f))
                {
                    if(!_pieces.Last().GetComponentInChildren<MeshCollider>().bounds.Contains(_ball.transform.position)
                       || !(_ball.transform.position.y < _pieces.Last().transform.position.y))
                    {
                        Debug.Log("SLEEPING BALL...");
                        _ball.rigidbody.velocity = Vector3.zero;

                        _readyFlash.transform.position = _ball.transform.position;
                        _readyFlash.transform.localScale = new Vector3(3f,3f,3f);
                        _readyFlash.renderer.enabled = true;
                        _ball.rigidbody.Sleep();

                        if(!_lastBallLost)
                        {
                            FSoundManager.PlaySound("ready");
                        }
                        _lastBallLost = false;
                    }
                }
            }
        }
        
		_forceScale = 0.03f / FGui._baseScale;

        if(Input.GetMouseButtonDown(0))
        {
            Debug.Log("MouseInput: " + Input.mousePosition);
		}
		if(Input.GetMouseButtonUp(0))
		{
			_ignoreTouch = false;
		}
		// A press starts a drag only if none is active, a ball exists, fewer than two touches are
		// down and the press is at least 20 pixels from the top and bottom edges; an edge press
		// sets _ignoreTouch until release.
		if (Input.GetMouseButtonDown(0) && _mouseStart.x == float.MinValue && _ball != null && Input.touchCount < 2 && !_ignoreTouch)
        {
			if(Input.mousePosition.y < 20f
			   || Input.mousePosition.y > Screen.height - 20)
			{
				Debug.Log("Ignore touch...");
				_ignoreTouch = true;
			}
			if(!_ignoreTouch)
			{
				Debug.Log("MOUSEDOWN");

				_mouseStart = Input.mousePosition;
				FGui.SetCrosshair(_mouseStart);
			}
		}
        else if(Input.GetMouseButtonUp(0) && _mouseStart.x != float.MinValue)
        {
            Debug.Log("MOUSEUP");

			_ignoreTouch = false;


			FGui.ShowZoomButton();

			// Release turns the drag into a shot. Vertical drag is divided by sin 45 degrees,
			// about 1.414 times larger, to undo the camera tilt, and the -225 degree turn is the
			// camera's -45 degree yaw plus 180, so the ball travels opposite the drag.
			Vector3 ivec = Input.mousePosition - _mouseStart;

			Vector3 force = new Vector3(ivec.x, 0, ivec.y / Mathf.Sin((float)Math.PI/4)) * _forceScale;
			force = Quaternion.AngleAxis(-225f, Vector3.up) * force;
			force.y = 0f;
			
			Debug.Log("force before: " + force.magnitude);
			// Strength grows faster than the drag: the scaled length to the power 1.75, times 10
			// and the ball mass. With mass 1 a scaled length of 4 gives about 113, and the 20
			// threshold below ignores lengths under about 1.49.
			force = 10f * _ball.rigidbody.mass * force.normalized * (float)(System.Math.Pow(force.magnitude, 1.75f));

			Debug.Log("force after: " + force.magnitude);

            if(_ball != null)
            {
                // A shot counts only while the ball has exactly zero velocity; the stroke is
                // recorded and the start position kept for a fall reset.
                if(_ball.rigidbody.velocity.magnitude == 0 && force.magnitude > 20f && Input.touchCount < 2)
                {
                    Rigidbody rigidbody = _ball.GetComponent<Rigidbody>();
				    
				    Debug.Log("FORCE ON BALL: " + force);

				    _lastShotPosition = _ball.transform.position;
				    _holeShots++;


				    FGui.SetStrokes((int)_holeShots);

				    rigidbody.velocity = Vector3.zero;
				    rigidbody.AddForce(force);
				    
				    _debugTaps = 0;
                }
            }

            foreach(GameObject ball in _guideBalls)
            {
                ball.renderer.enabled = false;
            }
            FGui.HideCrosshair();

            // Back to the no-drag sentinel.
            _mouseStart.x = float.MinValue;
        }
        else if(_mouseStart.x > float.MinValue)
        {
			// While a drag is held, the aim preview is drawn and the camera span follows the drag
			// strength.
			FGui.HideZoomButton();

            Vector3 ivec = Input.mousePosition - _mouseStart;
            Vector3 pivot = Camera.main.ScreenToWorldPoint(_mouseStart);
            Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			Vector3 force = new Vector3(ivec.x, 0, ivec.y / Mathf.Sin((float)Math.PI/4)) * _forceScale;
			force = Quaternion.AngleAxis(-225f, Vector3.up) * force;
            float fmag = force.magnitude;
            // Eases toward 2 * fmag - 70 by 1/(6000 * deltaTime) of the gap each frame, 1% at 60
            // fps; short drags pull the span below the base, strong ones widen it.
            _easedDragMag += (((-70f + (2f * fmag)) - _easedDragMag) / (6000f * Time.deltaTime));

            // Guide i appears once the force length reaches 3 * (i + 1), and guides sit fmag / 10
            // apart starting 1 unit out: a length of 12 shows four guides at 2.2, 3.4, 4.6 and 5.8
            // units from the ball.
            float maxLen = 1f;
            float stepLen = fmag / _guideBalls.Count * 2;
            long nano = DateTime.UtcNow.Ticks;

            Color neColor = new Color(0f,0f,0f, 0.25f);
            Color ptColor = new Color(1f,1f,1f, 0.5f);
            for(int i=0; i<_guideBalls.Count; i++)
            {
                GameObject ball = _guideBalls[i];
                if(fmag >= maxLen * 3 * (i + 1))
                {
                    ball.renderer.enabled = true;
                    ball.transform.position = _ball.transform.position + force.normalized * stepLen * (i + 1) + force.normalized * 1f;
                    ball.transform.position = new Vector3(ball.transform.position.x, _ball.transform.position.y - (_ball.transform.localScale.y/2), ball.transform.position.z);
                    
                    float a = 1.0f - (i * 0.05f);

                    // DateTime ticks are 100 ns, so ticks / 3,000,000 changes every 0.3 seconds
                    // and the light and dark guides swap at that rate.
                    if(i % 2 == nano / 3000000 % 2)                   {
                        ball.renderer.material.color = ptColor;
                    }
                    else
                    {
                        ball.renderer.material.color = neColor;
                    }

                    // Guides turn gray while the ball is still moving, since a shot would not be
                    // accepted then.
                    if(_ball != null && _ball.rigidbody.velocity != Vector3.zero)
                    {
                        ball.renderer.material.color = Color.grey;
                    }
                }
                else
                {
                    ball.renderer.enabled = false;
                }
            }
        }

        if(_ball != null)
        {
            // More than 5 units below the hole piece the ball shrinks linearly as 2 + 2 * dy / 95,
            // about 1.89 at dy = -5 and near zero at dy = -100. Past 100 units it is restored full
            // size at the last shot position and put to sleep, with the stroke count unchanged.
            if(_ball.transform.position.y < _pieces.Last().transform.position.y - 5)
            {
                if(_ball.transform.position.y > _pieces.Last().transform.position.y - 100)
                {
                    float scale = 2f + (2f * (_ball.transform.position.y - _pieces.Last().transform.position.y) / (95));
                    _ball.transform.localScale = new Vector3(scale, scale, scale);
                }
                else
                {
                    Debug.Log ("RESETBALL");
                    _ball.transform.localScale = new Vector3(2f,2f,2f);
                    _ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    _ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                    _ball.transform.position = _lastShotPosition;
                    _ball.rigidbody.Sleep();
                }
            }

            // A ball slower than 1 within 1 unit of any trigger collider counts as holed.
            if(_ball.rigidbody.velocity.magnitude < 1)
            {
                Collider[] hitColliders = Physics.OverlapSphere(_ball.transform.position, 1);
                
                bool trigger = false;
                for(int i=0; i < hitColliders.Length; i++)
                {
                    Collider col = hitColliders[i];
                    if(col.isTrigger)
                    {
                        trigger = true;
                        break;
                    }
                }
                // With par 5: 1 stroke grants 4 balls, 3 strokes grant 2, 5 strokes change nothing
                // and 7 strokes take 2. The balls are applied later, one per 20 frames, by AddBall
                // and MinusBall.
                if(trigger)
                {
                    _inARow = 0;
                    if(_holeShots == 1)
                    {
                        FSoundManager.PlaySound("hole_in_one");
                        _addBalls = GameManager.Par() - (int)_holeShots;
                    }
                    else if(_holeShots < GameManager.Par())
                    {
                        _addBalls = GameManager.Par() - (int)_holeShots;
                    }
                    else if(_holeShots == GameManager.Par())
                    {
                        FSoundManager.PlaySound("hole_par");
                    }
                    else if(_holeShots > GameManager.Par())
                    {
                        _minusBalls = (int)(_holeShots - GameManager.Par());
                    }
                    _ball.rigidbody.velocity = Vector3.zero;
                    _ball.rigidbody.Sleep();
                    ClearHole(true);
                }
            }
        }
        
        // With the button up the drag zoom relaxes toward zero by 1/(1800 * deltaTime) of itself
        // each frame, about 3% at 60 fps.
        if(!Input.GetMouseButton(0))
        {
            _easedDragMag += (0 - _easedDragMag) / (1800f * Time.deltaTime);
        }
    }
    
    /// <summary>
    /// Camera placement runs after all Update work so it uses this frame's ball position.
    /// </summary>
    void LateUpdate()
    {
        UpdateCamera();
	}

    /// <summary>
    /// Recolors every material with the given name on all pieces; the names carry " (Instance)"
    /// because Unity appends it to per-renderer material copies.
    /// </summary>
    private void ChangeCourseColor(string matName, Color color)
    {
        foreach(GameObject obj in _pieces)
        {
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            foreach(Renderer rend in renderers)
            {
                foreach(Material mat in rend.materials)
                {
                    if(mat.name == matName)
                    {
                        mat.color = color;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Paints a vertical gradient as vertex colors: vertices with negative y, the bottom edge of
    /// Unity's built-in quad which spans -0.5 to 0.5, take botColor and the rest topColor. Returns
    /// early while the quad does not exist yet.
    /// </summary>
    private void ChangeBgColors(Color topColor, Color botColor)
    {
        if(_bgQuad == null)
        {
            return;
        }

        _bgQuad.renderer.material.shader = Shader.Find("bgshader");
        Mesh mesh = _bgQuad.GetComponent<MeshFilter>().mesh;
        Vector3[] verts = mesh.vertices;
        Color[] colors = new Color[verts.Length];
        for(int i=0; i<verts.Length; i++)
        {
            colors[i] = verts[i].y < 0f ? botColor : topColor;
        }
        mesh.colors = colors;
    }

    /// <summary>
    /// Ends the current hole once; later calls return until NextHole resets _cleared. With advance
    /// it snapshots the result, adds the strokes to the total, moves the hole number on, awards
    /// achievements and saves; without it, it only shows the between-hole buttons and reports
    /// scores.
    /// </summary>
    public void ClearHole(bool advance = true)
    {
        if(_cleared)
        {
            return;
        }

		_cleared = true;
        _zoomedOut = true;

        _debugTaps = 0;

        if(advance)
        {
            _cHoleNumber = _holeNumber;
            _cHoleShots = _holeShots;
            _cBallsLeft = _ballsLeft;
            _cPar = GameManager.Par();
            
            _totalShots += _holeShots;
            _holeShots = 0;
            _holeNumber++;

            // With par 5: 4 strokes earn birdie, 2 or 3 earn birdie and eagle, and 1 earns hole in
            // one and birdie but not eagle.
            if(_cHoleShots <= _cPar - 1)
            {
                NBUtils.AwardAchievement("birdie");
            }
            if(_cHoleShots > 1 && _cHoleShots <= _cPar - 2)
            {
                NBUtils.AwardAchievement("eagle");
            }
            if(_cHoleShots == 1)
            {
                NBUtils.AwardAchievement("holeinone");
            }
            
            if(_cHoleNumber >= 18)
            {
                NBUtils.AwardAchievement("gameover");
            }
            if(_cHoleNumber >= 100)
            {
                NBUtils.AwardAchievement("100");
            }
            if(_cHoleNumber >= 250)
            {
                NBUtils.AwardAchievement("250");
            }
            if(_cHoleNumber >= 500)
            {
                NBUtils.AwardAchievement("500");
            }
            if(_cHoleNumber >= 1000)
            {
                NBUtils.AwardAchievement("1000");
            }
            if(_cHoleNumber >= 2000)
            {
                NBUtils.AwardAchievement("2000");
            }
        }
        
        FGui.ShowButtons(true);

        if(advance)
        {
			Debug.Log ("UnsetImmersive being called from ClearHole");
            ImmersiveMode.Clear();
        }

		// Scores are sent only on device with a signed-in user; the hole value comes from the
		// latest snapshot and the ball count is sent negated.
		if(!Application.isEditor && Social.localUser.authenticated)
        {
			Social.ReportScore(_cHoleNumber, "LEADERBOARD_HOLE_ID", null);
            Social.ReportScore(-1 * _ballsLeft, "LEADERBOARD_BALLS_ID", null);
		}

        if(advance)
        {
            Save ();
        }
        
    }
	
	/// <summary>
	/// Set before the game hands control to sharing, the leaderboard or an ad; the next cloud load
	/// exactly one hole ahead of local is then ignored once. Cleared at the end of each cloud load
	/// and on a failed state load.
	/// </summary>
	private bool _shouldReturn;


    /// <summary>
    /// Moves on only after the hole is cleared; otherwise the press is ignored.
    /// </summary>
    public static void HandleNextButton(GButton btn)
    {
        if(_instance == null)
        {
            return;
        }
        if(_instance._cleared)
        {
            _instance.NextHole();
        }
    }
	/// <summary>
	/// Builds the next hole whatever the video result.
	/// </summary>
	public static void HandleVideoView(bool completed) {
		_instance.NextHole ();
	}
	/// <summary>
	/// Builds the share message from the snapshot, so 3 strokes on par 5 reads "2 under par". The
	/// hole shown is _holeNumber - 1 because ClearHole has already advanced it, and the buttons
	/// hidden during sharing return in the callback.
	/// </summary>
	public static void HandleShareButton(GButton btn)
	{
		if(_instance == null)
		{
			return;
		}
		
		_instance._shouldReturn = true;
        if(_instance._cleared)
        {
            Debug.Log("_cHoleShots: " + _instance._cHoleShots);
            Debug.Log("_cPar: " + _instance._cPar);

            string shotText = string.Empty;
            if(_instance._cHoleShots == 1)
            {
                shotText = "a HOLE IN ONE";
            }
            else if(_instance._cHoleShots < _instance._cPar)
            {
                shotText = (_instance._cPar - _instance._cHoleShots) + " under par";
            }
            else if(_instance._cHoleShots == _instance._cPar)
            {
                shotText = "par";
            }
            else
            {
                shotText = (_instance._cHoleShots - _instance._cPar) + " over par";
            }
            Debug.Log(shotText);
            
            FGui.ShowButtons(false);
            FGui.HideZoomButton();
            
            NBShareManager.Share("I just scored " + shotText + " on hole " + (_instance._holeNumber-1) + " in GOLFINITY!", new Rect(0,0,Futile.screen.pixelWidth,Futile.screen.pixelHeight), () => {
                FGui.ShowButtons(true);
            });
        }
    }
	public static void HandleGameCenterButton(GButton btn)
	{
		if(_instance == null)
		{
			return;
		}
		
		_instance._shouldReturn = true;
		if(_instance._cleared && !Application.isEditor && Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
	}
	/// <summary>
	/// Switches the camera to the whole-course view and cancels any drag by restoring the sentinel;
	/// the Vector2 converts with z = 0 and only x is checked.
	/// </summary>
	public static void HandleZoomButtonPress(GButton btn)
	{
		Debug.Log("ZOOM BUTTON PRESS");		

		FGui.HideCrosshair();

        _instance._zoomedOut = true;
		
		_instance._mouseStart = new Vector2(float.MinValue, float.MinValue);
	}
	/// <summary>
	/// Snaps camPos to the ball so the close view resumes there without easing across the course.
	/// </summary>
	public static void HandleZoomButtonRelease(GButton btn)
	{
		_instance._zoomedOut = false;
		_instance.camPos = _instance._ball.transform.position;
	}
    /// <summary>
    /// Plays a cached video from VungleManager, or a Unity Ads ad if one is ready, and calls
    /// RetryHole when it ends whatever the result; with neither it retries at once.
    /// </summary>
    public static void HandleRetryButton(GButton btn)
    {
        _instance._shouldReturn = true;
		if(VungleManager.isCachedAdAvailable())
		{
			VungleManager.playAd(_instance.RetryHole, true);
		}
		else if(Advertisement.isSupported && Advertisement.isReady())
		{
			ShowOptions options = new ShowOptions();
			options.pause = true;
			options.resultCallback = result => {
				_instance.RetryHole(true);
			};
			Advertisement.Show(null, options);
		}
		else
		{
			_instance.RetryHole(true);
		}
    }

    /// <summary>
    /// Undoes the last ClearHole(true) from its snapshot and rebuilds the same hole; decrementing
    /// _holeNumber makes NextHole use that hole's seed again.
    /// </summary>
    private void RetryHole(bool completed = true)
    {
        // remove previous shots from stats
        _totalShots -= _cHoleShots;
        // Pending bonus or penalty balls from the finished hole are dropped and the ball count
        // returns to its value before scoring; _holeShots needs no reset because ClearHole already
        // zeroed it.
        _addBalls = _minusBalls = 0;

        _ballsLeft = _cBallsLeft;
        
        _holeNumber--;
        
        NextHole();
    }

    private void UpdateColors()
    {
        // One random base hue is drawn after the pieces have taken their random numbers, and every
        // color is offset from it. The light takes the bottom hue nearly gray, saturation 0.05, at
        // lightness 0.8.
        _rHue = ((RXRandom.Float() * 360));

        HSLColor topColor = new HSLColor(_rHue + BGTopAngle, BGTopSat, BGTopLum);
        HSLColor botColor = new HSLColor(_rHue + BGBotAngle, BGBotSat, BGBotLum);
        
        HSLColor lightColor = new HSLColor(botColor);
        lightColor.s = 0.05f;
        lightColor.l = 0.8f;
        ColorLight.color = lightColor.ToRGBA();

        ChangeBgColors(topColor.ToRGBA(), botColor.ToRGBA());
        ChangeCourseColor("play (Instance)", new HSLColor(_rHue + GroundAngle, GroundSat, GroundLum).ToRGBA());
        ChangeCourseColor("bumper (Instance)", new HSLColor(_rHue + BumperAngle, BumperSat, BumperLum).ToRGBA());
    }
    
    /// <summary>
    /// Zoomed out, the camera centers on the course; otherwise camPos closes 1/(1200 * deltaTime)
    /// of the gap to the ball each frame, 5% at 60 fps. Rotation and height are then fixed and the
    /// size is adjusted so both screen extents cover at least targetZoom world units.
    /// </summary>
    private void UpdateCamera()
    {
        if(_ball == null)
        {
            return;
        }

		if(_ball != null)
		{
            if(_zoomedOut)
            {
                camPos = _courseBounds.center;
            }
            else
            {
                camPos += ((_ball.transform.position - camPos) / (1200f * Time.deltaTime));
            }
		}
		else
		{
			camPos = Vector3.zero;
		}
		Camera.main.transform.rotation = Quaternion.identity;
		Camera.main.transform.Rotate(new Vector3(45f, _camRotY, 0f));
		Camera.main.transform.position = camPos + camOffset;
		// orthographicSize restarts at 0.5 each frame, and world extents scale linearly with it,
		// so one ratio multiplication resizes exactly.
		Camera.main.orthographicSize = 0.5f;
		
		// Despite the names these are viewport (0,0), (0,1) and (1,1): the first pass measures the
		// top edge width, the second the left edge height.
		Vector3 topCenter = new Vector3(0, 0, 0);
		Vector3 bottomCenter = new Vector3(0, 1, 0);
		Vector3 topRight = new Vector3(1, 1, 0);
		
		
		// Close view: base span plus drag zoom. Zoomed out: the course diagonal, but never less
		// than the base span.
		float targetZoom = minCourseDiag + _easedDragMag;
        if(_zoomedOut)
        {
            _easedZoomTarget = _zoomTarget;
            targetZoom = Mathf.Max(minCourseDiag, _easedZoomTarget);
        }

		Vector3 bottomWorld = Camera.main.ViewportToWorldPoint(bottomCenter);
		Vector3 rightWorld = Camera.main.ViewportToWorldPoint(topRight);
		float vertWorldDist = (rightWorld - bottomWorld).magnitude;
		
		// The first pass makes the visible width equal targetZoom; on a landscape screen the
		// height is then smaller, so the second pass enlarges until the height reaches targetZoom
		// too.
		if(vertWorldDist > 0f)
		{
			Camera.main.orthographicSize *= targetZoom / vertWorldDist;
		}
		
		bottomWorld = Camera.main.ViewportToWorldPoint(bottomCenter);
		Vector3 topWorld = Camera.main.ViewportToWorldPoint(topCenter);
		
		vertWorldDist = (topWorld - bottomWorld).magnitude;
		if(vertWorldDist < targetZoom)
		{
			Camera.main.orthographicSize *= targetZoom / vertWorldDist;
		}
    }

    /// <summary>
    /// Returns 0 when no instance exists yet.
    /// </summary>
    public static int Refills()
    {
        if(_instance == null)
        {
            return 0;
        }
        return _instance._refills;
    }

    public static Color RandColor()
    {
        return new Color(RXRandom.Range(0f, 1f), RXRandom.Range(0f, 1f), RXRandom.Range(0f, 1f));
    }

    /// <summary>
    /// Quitting is treated as pausing so progress is saved.
    /// </summary>
    private void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    /// <summary>
    /// Pausing saves locally and to the cloud; resuming asks the Google Play Games slot for a newer
    /// save. Skipped until both this instance and Futile exist.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(_instance == null || Futile.instance == null)
        {
            return;
        }
        
        if(pause)
        {
            leaveGame();
        }
        else
        {
            returnGame();
        }
    }

    private void leaveGame()
    {
        Save ();
    }

    private void returnGame()
    {
        getGoogleSave ();
    }

    /// <summary>
    /// Starts over at hole 1 with zero shots and balls and discards any saved ball spot;
    /// ClearHole(false) then NextHole rebuild the hole.
    /// </summary>
    private void ResetGame()
    {
        _holeNumber = 1;
        _totalShots = _holeShots = _ballsLeft = 0;
        _refills = 0;
        _savedBallPos = Vector3.zero;

        ClearHole(false);
        NextHole();
    }

    /// <summary>
    /// Reads the key-value string written by Save. The chk entry is sum * 42 + 7 in base 26, where
    /// sum adds total shots, hole shots, hole number and balls: 30 + 2 + 5 + 10 = 47 is stored from
    /// 1981. A mismatch resets the game; refills and the ball spot are outside the sum.
    /// </summary>
    private void Load()
    {
        string gamestr = PlayerPrefs.GetString("gamestr", string.Empty);
        if(gamestr.Length > 0)
        {
            _totalShots = long.Parse(Block.GetBlock(gamestr, "totalShots"));
            _holeShots = long.Parse(Block.GetBlock(gamestr, "holeShots"));
            _holeNumber = long.Parse(Block.GetBlock(gamestr, "holeNumber"));
            _ballsLeft = int.Parse(Block.GetBlock(gamestr, "ballsLeft"));
            _refills = int.Parse(Block.GetBlock(gamestr, "refills"));
            if(Block.HasBlock(gamestr, "ballX"))
            {
                _savedBallPos = new Vector3(float.Parse(Block.GetBlock(gamestr, "ballX")),
                                            float.Parse(Block.GetBlock(gamestr, "ballY")),
                                            float.Parse(Block.GetBlock(gamestr, "ballZ")));
            }
            
            string check = Block.GetBlock(gamestr, "chk");
            int ichk = NBUtils.fromBase26(check);
            // (ichk - 7) / 42 reverses the encoding; with integer division every value from 1981
            // to 2022 decodes to 47.
            int val = (ichk - 7) / 42;
            if(val != _totalShots + _holeShots + _holeNumber + _ballsLeft)
            {
                Debug.Log("CHECKSUM FAIL!!!");
                ResetGame();
            }
            else
            {
                Debug.Log("CHECKSUM PASS!");
            }
        }
    }

    /// <summary>
    /// Writes the counters, the resting ball spot and the checksum, then stores the string in
    /// PlayerPrefs and the cloud slot.
    /// </summary>
    private void Save()
    {
        Debug.Log("SAVING!");
        string gamestr = string.Empty;
        gamestr += Block.Val("totalShots", _totalShots);
        gamestr += Block.Val("holeShots", _holeShots);
        gamestr += Block.Val("holeNumber", _holeNumber);
        gamestr += Block.Val("ballsLeft", _ballsLeft);
        gamestr += Block.Val("refills", _refills);

        // The ball spot is saved only while the ball sleeps, so a restore puts it at a resting
        // place rather than mid-roll.
        if(_ball != null && _ball.rigidbody.IsSleeping())
        {
            gamestr += Block.Val("ballX", _ball.transform.position.x);
            gamestr += Block.Val("ballY", _ball.transform.position.y);
            gamestr += Block.Val("ballZ", _ball.transform.position.z);
        }

        gamestr += Block.Val("chk", NBUtils.toBase26((_totalShots + _holeShots + _holeNumber + _ballsLeft) * 42 + 7));
        
        Debug.Log(gamestr);

        PlayerPrefs.SetString("gamestr", gamestr);


        setGoogleSave(gamestr);
    }

    /// <summary>
    /// Sends the save to Google Play Games slot 0; this object receives the load, conflict and save
    /// callbacks.
    /// </summary>
    void setGoogleSave(string str)
    {
        byte[] data = System.Text.Encoding.ASCII.GetBytes(str);
        int slot = 0;
        ((PlayGamesPlatform)Social.Active).UpdateState(slot, data, this);
    }

    void getGoogleSave()
    {
        int slot = 0;
        ((PlayGamesPlatform)Social.Active).LoadState(slot, this);
    }

    /// <summary>
    /// On success the slot's bytes go through HandleCloudLoad; on failure the pending _shouldReturn
    /// skip is dropped.
    /// </summary>
    public void OnStateLoaded(bool success, int slot, byte[] data)
    {
        if(success)
        {
            string gamestr = System.Text.Encoding.Default.GetString(data);
            HandleCloudLoad(gamestr);
        }
        else
        {
            _shouldReturn = false;
        }
    }

    /// <summary>
    /// Keeps whichever save has the higher hole number; equal numbers keep the local one.
    /// </summary>
    public byte[] OnStateConflict(int slot, byte[] local, byte[] server) {
        string localstr = System.Text.Encoding.Default.GetString(local);
        string serverstr = System.Text.Encoding.Default.GetString(server);

        long lHoleNum = long.Parse(Block.GetBlock(localstr, "holeNumber"));
        long sHoleNum = long.Parse(Block.GetBlock(serverstr, "holeNumber"));

        if(lHoleNum < sHoleNum)
        {
            return server;
        }

        return local;
    }

    public void OnStateSaved(bool success, int slot) {
    }

    /// <summary>
    /// CloudManager passes the PlayerPrefs key holding the changed data.
    /// </summary>
    private void HandleCloudChange(string key)
    {
        string gamestr = PlayerPrefs.GetString(key);
        HandleCloudLoad(gamestr);
    }

    /// <summary>
    /// Applies a cloud save only if its checksum matches and its hole number is ahead of local; it
    /// then becomes the PlayerPrefs save and the hole is rebuilt from it. An empty string is
    /// ignored.
    /// </summary>
    private void HandleCloudLoad(string block)
    {
        if(block.Length > 0)
        {
            long totalShots = long.Parse(Block.GetBlock(block, "totalShots"));
            long holeShots = long.Parse(Block.GetBlock(block, "holeShots"));
            long holeNumber = long.Parse(Block.GetBlock(block, "holeNumber"));
            long ballsLeft = int.Parse(Block.GetBlock(block, "ballsLeft"));
            long refills = int.Parse(Block.GetBlock(block, "refills"));

            // After RetryHole steps back from hole 8 to 7, the cloud still holds the hole 8 save
            // made by ClearHole; this check skips it once so the retry is not undone.
            if(_shouldReturn && _holeNumber == holeNumber - 1)
            {
                _shouldReturn = false;
                return;
            }
            
            string check = Block.GetBlock(block, "chk");
            int ichk = NBUtils.fromBase26(check);
            int val = (ichk - 7) / 42;
            if(val == totalShots + holeShots + holeNumber + ballsLeft)
            {
                if(holeNumber > _holeNumber)
                {
                    PlayerPrefs.SetString("gamestr", block);
                    
                    // Load reparses what was just written, checksum included, then
                    // ClearHole(false) and NextHole rebuild the restored hole.
                    Load();
                    ClearHole(false);
                    NextHole();
                }
            }
        }
        _shouldReturn = false;
    }
}
