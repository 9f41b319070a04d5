/*
 * Describes one course piece by its object name: a static table gives each known piece name a
 * difficulty number, and Populate reads the name prefix to set the piece type and pick its enter
 * and exit child transforms. Populate runs in Start and again from each of PieceType, Enter and
 * Exit, so these accessors answer correctly even when read before Start has run, such as right
 * after the piece is instantiated.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoursePiece : MonoBehaviour {
    /// <summary>
    /// Keys are object names without the "(Clone)" suffix that Unity appends to instantiated
    /// copies; PieceDifficulty and Difficulty return 0 for any name not listed here.
    /// </summary>
    private static Dictionary<string, int> _difficultyDict = new Dictionary<string, int>() {
        {"hole001", 0},
        {"hole002", 1},
        {"hole003", 0},
        {"hole004", 2},
        {"hole005", 2},
        {"hole006", 0},
        {"hole007", 0},
        {"hole008", 1},
        {"hole009", 1},
        {"hole010", 3},
        {"hole011", 0},
        {"hole012", 0},
        {"hole013", 0},
        {"hole014", 2},
        {"hole015", 1},
        {"hole016", 1},
        {"hole017", 0},
        {"hole018", 1},
        {"hole019", 1},
        {"hole020", 0},
        {"hole021", 3},

        {"play001", 0},
        {"play002", 0},
        {"play003", 0},
        {"play004", 0},
        {"play005", 0},
        {"play006", 0},
        {"play007", 0},
        {"play008", 1},
        {"play009", 0},
        {"play010", 0},
        {"play011", 0},
        {"play012", 0},
        {"play013", 0},
        {"play014", 0},
        {"play015", 0},
        {"play016", 0},
        {"play017", 1},
        {"play018", 0},
        {"play019", 1},
        {"play020", 1},
        {"play021", 1},
        {"play022", 1},
        {"play023", 1},
        {"play024", 1},
        {"play025", 1},
        {"play026", 1},
        {"play027", 1},
        {"play028", 1},
        {"play029", 0},
        {"play030", 0},
        {"play031", 2},
        {"play032", 2},
        {"play033", 1},
        {"play034", 1},
        {"play035", 0},
        {"play036", 0},
        {"play037", 1},
        {"play038", 0},
        {"play039", 0},
        {"play040", 1},
        {"play041", 1},
        {"play042", 2},
        {"play043", 2},
        {"play044", 0},
        {"play045", 0},
        {"play046", 0},
        {"play047", 1},
        {"play048", 1},
        {"play049", 1},
        {"play050", 0},
        {"play051", 0},
        {"play052", 2},
        {"play053", 2},
        {"play054", 1},
        {"play055", 1},
        {"play056", 2},
        {"play057", 2},
        {"play058", 0},
        {"play059", 0},
        {"play060", 0},
        {"play061", 0},
        {"play062", 0},
        {"play063", 1},
        {"play064", 1},
        {"play065", 1},
        {"play066", 1},
        {"play067", 0},
        {"play068", 2},
        {"play069", 2},
        {"play070", 2},
        {"play071", 2},
        {"play072", 1},
        {"play073", 1},
        {"play074", 2},
        {"play075", 2},
        {"play076", 2},
        {"play077", 3},
        {"play078", 3},
        {"play079", 2},
        {"play080", 2},
        {"play081", 3},
        {"play082", 3},
        {"play083", 3},
        {"play084", 1},
        {"play085", 1},
        {"play086", 0},
        {"play087", 0},
        {"play088", 3},
        {"play089", 2},
        {"play090", 1},
        {"play091", 1},
        {"play092", 1},
        {"play093", 1},
        {"play094", 1},
        {"play095", 2},
        {"play096", 1},
        {"play097", 2},
        {"play098", 2},
        {"play099", 1},
        {"play100", 2},
        {"play101", 1},
        {"play102", 2},
        {"play105", 2},
        {"play106", 2},
        {"play107", 2},
    };

	// Use this for initialization
	void Start () {
        Populate();
	}

	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Set only by Populate; a tee piece has only an exit and leaves _enter null, and a hole piece
    /// has only an enter and leaves _exit null.
    /// </summary>
    private Transform _enter;
    private Transform _exit;

    private PieceType _pType;

    /// <summary>
    /// Strips every "(Clone)" from the name before the lookup, so an instance named
    /// "hole004(Clone)" resolves to key "hole004" and returns 2. Because it takes any GameObject,
    /// it can rate an object without reaching its CoursePiece component.
    /// </summary>
    public static int PieceDifficulty(GameObject go) {
        string pieceName = go.name.Replace("(Clone)", string.Empty);
        if (_difficultyDict.ContainsKey(pieceName)) {
            return _difficultyDict[pieceName];
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as PieceDifficulty, applied to this component's own object name.
    /// </summary>
    public int Difficulty {
        get {
            string pieceName = name.Replace("(Clone)", string.Empty);
            if (_difficultyDict.ContainsKey(pieceName)) {
                return _difficultyDict[pieceName];
            }
            return 0;
        }
    }

    /// <summary>
    /// Does its work only while _pType is still PieceType.None, so once a prefix has matched, later
    /// calls return at once. A name with none of the three prefixes leaves the type at None, and
    /// every accessor call repeats the checks. Child order is a precondition: a play piece needs
    /// its enter transform at child index 0 and its exit at index 1, and GetChild throws if those
    /// children are missing.
    /// </summary>
    void Populate() {
        // calculate enter/exit through object name
        if (_pType == PieceType.None) {
            // Prefixes are checked in this order and are case-sensitive; the first match wins.
            if (name.StartsWith("play")) {
                _pType = PieceType.Play;
                _enter = transform.GetChild(0);
                _exit = transform.GetChild(1);
            } else if (name.StartsWith("tee")) {
                _pType = PieceType.Tee;
                _exit = transform.GetChild(0);
            } else if (name.StartsWith("hole")) {
                _pType = PieceType.Hole;
                _enter = transform.GetChild(0);
            }
        }
    }

    /// <summary>
    /// Calls Populate first so the type is resolved even if Start has not run yet.
    /// </summary>
    public PieceType PieceType {
        get {
            Populate();
            return _pType;
        }
    }

    public Transform Enter {
        get {
            Populate();
            return _enter;
        }
    }

    public Transform Exit {
        get {
            Populate();
            return _exit;
        }
    }

}
