/*
 * Reads the controller each frame: a fresh press of any of the seven lane buttons spawns a note
 * through AddKey and hands the lane and that note to the SongScript on SongObject for judging.
 * SetInputType picks one of two button tables by the name of the active toggle in
 * controllerToggles, and it must run before Update reads keys, which Start does. In Premium mode Q
 * or W trigger AddScratch; otherwise the horizontal axis stands in for lane 7 and the vertical
 * axis for the scratch, both compared against values stored from earlier frames.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;

public class InputScript : LaneScript
{
    public GameObject controllerToggles;

    private float seconds;
    private float lastYAxis;
    private float lastXAxis;
    private string inputType;

    /// <summary>
    /// Maps lanes "1" to "7" plus start and select to joystick buttons; the two tables differ only
    /// in the button for lane 7.
    /// </summary>
    Hashtable premiumKeys = new Hashtable(){
        {"1",KeyCode.Joystick1Button2},{"2",KeyCode.Joystick1Button6},{"3",KeyCode.Joystick1Button1},
        {"4",KeyCode.Joystick1Button7},{"5",KeyCode.Joystick1Button0},{"6",KeyCode.Joystick1Button4},
        {"7",KeyCode.Joystick1Button9},{"start",KeyCode.Joystick1Button10},{"select",KeyCode.Joystick1Button11}
    };
    Hashtable normalKeys = new Hashtable(){
        {"1",KeyCode.Joystick1Button2},{"2",KeyCode.Joystick1Button6},{"3",KeyCode.Joystick1Button1},
        {"4",KeyCode.Joystick1Button7},{"5",KeyCode.Joystick1Button0},{"6",KeyCode.Joystick1Button4},
        {"7",KeyCode.Joystick1Button13},{"start",KeyCode.Joystick1Button10},{"select",KeyCode.Joystick1Button11}
    };

    Hashtable keys;

    ArrayList axis = new ArrayList();
    ArrayList axisR = new ArrayList();

    void Start()
    {
        SetInputType(true);

        Camera cam = Camera.main;
        viewportTop = -cam.ScreenToWorldPoint(new Vector3(0, 0, 0)).y;

        lanes = laneContainer.transform.Find("Lanes").gameObject;

        // Axis values are stored at start so that only a later change can fire.
        lastYAxis = Input.GetAxis("CustomVer");
        lastXAxis = Input.GetAxis("CustomHol");
    }

    void Update ()
    {
        seconds += Time.deltaTime;

        ArrayList removeList = new ArrayList();

        // 入力チェック
        for (int i = 1; i <= 7; i++)
        {
            // Every lane from "1" to "7" must be in the table, since a missing entry would make
            // this cast fail.
            KeyCode keyCode = (KeyCode)keys[i.ToString()];
            if (Input.GetKeyDown(keyCode))
            {
                GameObject note = AddKey(i);
                removeList.Add(i.ToString());

                var song = GameObject.Find("SongObject").GetComponent<SongScript>();
                song.CheckAnswer(i, note);
            }
        }
        foreach (string key in new ArrayList(){ "start", "select"})
        {
            KeyCode keyCode = (KeyCode)keys[key];
            if (Input.GetKeyDown(keyCode))
            {
                removeList.Add(key);
            }
        }


        if(removeList.Count > 0)
        {
        }

        if (inputType == "Premium")
        {
            if (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.W))
            {
                AddScratch();
            }
        }
        else {
            // キービーター判定
            if (lastXAxis != Input.GetAxis("CustomHol") && Input.GetAxis("CustomHol") == -1)
            {
                // Fires only on the frame the horizontal axis reaches exactly -1 from another
                // value, so holding it counts once, and judges the press as lane 7.
                int keynum = 7;
                GameObject note = AddKey(keynum);
                removeList.Add(keynum.ToString());
                GameObject.Find("SongObject").GetComponent<SongScript>().CheckAnswer(keynum, note);
            }
            // Stored every frame, so moving off -1 re-arms the trigger.
            lastXAxis = Input.GetAxis("CustomHol");

            if (lastYAxis != Input.GetAxis("CustomVer"))
            {
                // lastYAxis is stored only when a scratch fires, so a reading equal to the last
                // firing value does not fire again, and values other than raw 1 or -0.5 are
                // ignored.
                if (Input.GetAxisRaw("CustomVer") == 1 || Input.GetAxisRaw("CustomVer") == -0.5)
                {
                    lastYAxis = Input.GetAxis("CustomVer");
                    AddScratch();
                }
            }
        }
	}

    public void SetInputType(bool is_on)
    {
        // The group needs an active toggle, because its name alone chooses the layout; the bool
        // argument is not used.
        Toggle currentToggle = controllerToggles.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
        inputType = currentToggle.name;
        if (inputType == "Premium")
        {
            keys = premiumKeys;
        }
        else
        {
            keys = normalKeys;
        }
    }
}
