/*
 * Builds and checks practice tasks: it places notes on the lanes, groups them into rows by y
 * position, and matches each key press from InputScript against the lowest remaining row. The
 * active toggle in modeToggles picks the mode: Simple hides the lanes and ignores presses,
 * EndlessStaircase generates a random up-and-down walk, and any other mode loads a random .bms
 * file from NoteSets. Notes are filed in tmpAnswer by y and in oldNotes for cleanup; setAnswer
 * sorts the rows into answer, and CheckAnswer removes hits until none remain, then builds the next
 * task.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class SongScript : LaneScript
{

    public GameObject modeToggles;
    public GameObject endlessSetting;
    public GameObject taskMessage;
    public GameObject noteEffect;

    string currentMode;

    /// <summary>
    /// Each row holds the notes sharing one y; each entry is an ArrayList of lane number and note
    /// object. After setAnswer both fields refer to the same list, so removals show in both.
    /// </summary>
    List<List<ArrayList>> answer = new List<List<ArrayList>>();
    List<List<ArrayList>> currentAnswer = new List<List<ArrayList>>();


    /// <summary>
    /// Keys are float y positions; a row list is created the first time a y is seen.
    /// </summary>
    Hashtable tmpAnswer = new Hashtable();
    List<GameObject> oldNotes = new List<GameObject>();

    int currentTaskNum;
    int debugIndex;

    const int MAX_KEY = 7;
    int keynum;
    /// <summary>
    /// Length of one measure in local y units; a measure's notes are spread evenly over it.
    /// </summary>
    float baseTick = 8;

    /// <summary>
    /// Walk state kept across tasks: the last step direction and the count of direction changes
    /// since the last forced flip.
    /// </summary>
    int prevOffset;
    int returnCount;

    /// <summary>
    /// Lane gap to the second note in each staircase row; 0 means single notes.
    /// </summary>
    int notesOffset;
    Slider multipleDistance;
    Toggle multipleStaircase;

    System.Random random = new System.Random();

    void Start ()
    {
        Camera cam = Camera.main;
        viewportTop = -cam.ScreenToWorldPoint(new Vector3 (0, 0, 0)).y;
        lanes = laneContainer.transform.Find("Lanes").gameObject;

        // This listener reads multipleDistance, which is assigned below; it first runs from
        // StartTask, after both are set.
        multipleStaircase = endlessSetting.transform.Find("MultipleStaircase").GetComponent<Toggle>();
        multipleStaircase.onValueChanged.AddListener((bool is_on) =>
        {
            // The slider is usable only when the toggle is on and itself interactable; enabling
            // replays the slider value so notesOffset picks it up, disabling drops back to single
            // notes and rebuilds the task.
            multipleDistance.interactable = multipleStaircase.isOn && multipleStaircase.interactable;
            if(multipleDistance.interactable)
            {
                multipleDistance.onValueChanged.Invoke(multipleDistance.value);
            }
            else
            {
                notesOffset = 0;
                SetCurrentModeTask();
            }
        });

        multipleDistance = endlessSetting.transform.Find("MultipleDistance").GetComponent<Slider>();
        multipleDistance.onValueChanged.AddListener((float val) =>
        {
            // Rebuilds only when the truncated value changes, so dragging within one whole number
            // does nothing.
            if (multipleDistance.interactable && notesOffset != (int)val)
            {
                notesOffset = (int)val;
                SetCurrentModeTask();
            }
        });
        StartTask(true);
	}

    /// <summary>
    /// Does nothing unless the active toggle differs from the current mode, so repeated events for
    /// the same mode keep the task in place.
    /// </summary>
    public void StartTask(bool is_on)
    {
        Toggle currentToggle = modeToggles.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
        if (currentMode != currentToggle.name)
        {
            currentMode = currentToggle.name;
            if (currentMode == "EndlessStaircase")
            {
                multipleStaircase.interactable = true;
            }
            else
            {
                multipleStaircase.interactable = false;
            }
            // Invoking the event by hand runs the listener even when the toggle's value did not
            // change, so the slider follows the new mode.
            multipleStaircase.onValueChanged.Invoke(multipleStaircase.interactable);

            if (currentMode == "Simple")
            {
                laneContainer.SetActive(false);
                taskMessage.SetActive(false);
            }
            else
            {
                laneContainer.SetActive(true);
                taskMessage.SetActive(true);

                // The count restarts at 0; SetTask raises it to 1 for file tasks, while the
                // staircase shows 0 until its first row is cleared.
                currentTaskNum = 0;
                SetCurrentModeTask();
            }
        }
    }

    void SetCurrentModeTask()
    {
        if (currentMode == "EndlessStaircase")
        {
            // Next excludes its upper bound, so with notesOffset 2 the start lane is 1 to 4 and
            // its paired note lands on 3 to 6.
            keynum = random.Next(1, MAX_KEY - notesOffset);
            SetEndlessStaircase();
            taskMessage.transform.Find("TaskTitle").GetComponent<Text>().text = "Staircase";
        }
        else
        {
            SetTask();
            taskMessage.transform.Find("TaskTitle").GetComponent<Text>().text = "Task";
        }
    }

    void SetEndlessStaircase()
    {
        NextTask();
        taskMessage.transform.Find("TaskCount").GetComponent<Text>().text = currentTaskNum.ToString();

        // Highest lane the walk may reach so that keynum + notesOffset stays within MAX_KEY.
        int highestKey = MAX_KEY - notesOffset;
        for (int i = 0; i < 24; i++)
        {
            int measure = 0;
            // Notes sit a sixteenth of a measure apart: step is 8 / 16 = 0.5, so the 24 times run
            // 0, 0.5, up to 11.5.
            float step = baseTick / 16;
            float time = measure * baseTick + step * i;

            AddAnswer(keynum, time);
            if (notesOffset > 0)
            {
                AddAnswer(keynum + notesOffset, time);
            }

            // At lane 1 or the top lane the walk must turn back; in between the parity of a random
            // number picks up or down.
            int offset;
            if (keynum <= 1)
            {
                offset = 1;
            }
            else if (keynum >= highestKey)
            {
                offset = -1;
            }
            else
            {
                int num = random.Next();
                if (num % 2 == 1)
                {
                    offset = 1;
                }
                else
                {
                    offset = -1;
                }
            }
            // Example: prevOffset 1, returnCount 3 and a random -1 make the count 4, so away from
            // the edges the step is flipped back to +1 and the count resets.
            if (prevOffset != offset)
            {
                returnCount++;
            }
            if (returnCount > 3 && keynum > 1 && keynum < highestKey)
            {
                offset = -offset;
                returnCount = 0;
            }

            keynum = keynum + offset;
            prevOffset = offset;
        }
        setAnswer();
    }

    /// <summary>
    /// Places one note at local y and files it under that y, so notes with the same y form one row
    /// that must all be hit before the row clears. The keynum parameter hides the field, leaving
    /// the walk state untouched.
    /// </summary>
    void AddAnswer(int keynum, float y)
    {
        GameObject note = AddKey(keynum);
        note.transform.localPosition = new Vector3(0, y);

        // answerの追加処理
        if (tmpAnswer[y] == null)
        {
            tmpAnswer[y] = new List<ArrayList>();
        }
        List<ArrayList> row = (List<ArrayList>)tmpAnswer[y];
        ArrayList entry = new ArrayList()
        {
            keynum,note
        };

        oldNotes.Add(note);

        // answerの値をセットする
        row.Add(entry);
    }

    /// <summary>
    /// Same walk as SetEndlessStaircase with the bound written inline; here the paired note is
    /// added even when notesOffset is 0.
    /// </summary>
    void SetEndlessMultipleStaircase()
    {
        NextTask();
        taskMessage.transform.Find("TaskCount").GetComponent<Text>().text = currentTaskNum.ToString();

        for (int i = 0; i < 24; i++)
        {
            int measure = 0;
            float step = baseTick / 16;
            float time = measure * baseTick + step * i;

            AddAnswer(keynum, time);
            AddAnswer(keynum + notesOffset, time);

            int offset;
            if (keynum <= 1)
            {
                offset = 1;
            }
            else if(keynum >= MAX_KEY - notesOffset)
            {
                offset = -1;
            }
            else
            {
                int num = random.Next();
                if(num % 2 == 1)
                {
                    offset = 1;
                }
                else
                {
                    offset = -1;
                }
            }
            if (prevOffset != offset)
            {
                returnCount++;
            }
            if (returnCount > 3 && keynum > 1 && keynum < MAX_KEY - notesOffset)
            {
                offset = -offset;
                returnCount = 0;
            }

            keynum = keynum + offset;
            prevOffset = offset;
        }
        setAnswer();
    }

    public void SetTask()
    {
        NextTask();
        // Clears the old notes and counts this file as the next task.
        currentTaskNum++;
        taskMessage.transform.Find("TaskCount").GetComponent<Text>().text = currentTaskNum.ToString();

        // Every .bms file under NoteSets, subfolders included, is a candidate; with none found
        // Next(0) returns 0 and indexing the empty array throws.
        System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(Application.dataPath + "/NoteSets/");
        System.IO.FileInfo[] fileInfo = dirInfo.GetFiles("*.bms", System.IO.SearchOption.AllDirectories);

        int index = new System.Random().Next(fileInfo.Length);
        System.IO.FileInfo file = fileInfo[index];

        string str;
        // StreamReaderクラスのインスタンスを生成
        using (System.IO.StreamReader sr = new System.IO.StreamReader(file.OpenRead(), System.Text.Encoding.UTF8))
        {
            str = sr.ReadToEnd();
        }
        // 文字列を1行ずつ処理
        string[] data = str.Split('\n');
        // Splitting on '\n' keeps any '\r' at line ends; the Trim below removes it before parsing.
        foreach (string line in data)
        {
            // Skipped before the first character is read, since an empty line has none.
            if (line == string.Empty)
            {
                continue;
            }
            if (line.ToCharArray()[0] == '#')
            {
                string s = line.Trim();
                GetCommand(s);
            }
        }

        setAnswer();
    }

    /// <summary>
    /// Destroys every note from the previous task and starts empty row tables; currentAnswer keeps
    /// its old list until setAnswer replaces it.
    /// </summary>
    void NextTask()
    {
        foreach (GameObject note in oldNotes)
        {
            Destroy(note);
        }
        oldNotes.RemoveRange(0, oldNotes.Count);

        tmpAnswer = new Hashtable();
        answer = new List<List<ArrayList>>();
    }

    void setAnswer()
    {
        // Sorts the y keys ascending so answer[0] is the lowest row, the first to be hit: rows at
        // 1.0, 0 and 0.5 come out as 0, 0.5, 1.0.
        ArrayList keys = new ArrayList(tmpAnswer.Keys);
        keys.Sort();

        foreach (object key in keys)
        {
            answer.Add((List<ArrayList>)tmpAnswer[key]);
        }

        currentAnswer = answer;
    }

    public void CheckAnswer(int keyNum,GameObject note)
    {
        if(currentMode == "Simple")
        {
            return;
        }

        // Only the first row counts; a press matching a lane in it removes that one entry, so a
        // two-note row needs two matching presses in either order.
        List<ArrayList> row = currentAnswer[0];

        GameObject ansNote = null;
        foreach (ArrayList ans in row)
        {
            if ((int)ans[0] == keyNum)
            {
                ansNote = (GameObject) ans[1];
                ansNote.GetComponent<SpriteRenderer>().color = Color.green;
                Destroy(ansNote);
                // Destroy takes effect at the end of the frame, so the note's position can still
                // be read here for the effect.
                Instantiate(noteEffect, ansNote.transform.position, new Quaternion());

                row.Remove(ans);
                // Leaving the loop right after the removal keeps the enumerator from stepping over
                // the changed list.
                break;
            }
        }

        // A press whose lane is not in the row turns the pressed note red and leaves the row as it
        // was.
        if(ansNote == null)
        {
            note.GetComponent<SpriteRenderer>().color = Color.red;
        }

        // An emptied row is dropped; in the endless modes each cleared row raises the counter,
        // while file tasks count once per file in SetTask.
        if (row.Count <= 0)
        {
            currentAnswer.Remove(row);

            if (currentMode == "EndlessStaircase" || currentMode == "EndlessMultipleStaircase")
            {
                currentTaskNum++;
                taskMessage.transform.Find("TaskCount").GetComponent<Text>().text = currentTaskNum.ToString();
            }
            
        }

        // When no rows remain, a new task is built for the same mode.
        if (currentAnswer.Count <= 0)
        {
            SetCurrentModeTask();
        }
    }

    int GetCommand(string s)
    {
        // Returns -1 after placing a key line's notes and -2 for lines it does not match; SetTask
        // ignores the result.
        string[] tags = {
            "PLAYER", "GENRE", "TITLE", "ARTIST", "BPM",
            "MIDIFILE", "PLAYLEVEL", "RANK", "VOLWAV", "TOTAL",
            "StageFile"
        };
        for (int i = 0; i < tags.Length; i++)
        {
            if (tags[i].IndexOf(s) >= 1)
            {
                return i;
            }
        }
        
        // Key line: three measure digits, a key channel (11 to 15, 18, 19), then base-36 pairs spread
        // evenly over the measure.
        var regex = new System.Text.RegularExpressions.Regex(@"#(\d{3})(1[1-589]):(.*)");
        var m = regex.Match(s);

        if (m.Success)
        {
            int measure = int.Parse(m.Groups[1].ToString());

            int channel = int.Parse(m.Groups[2].ToString());
            char[] noteCodes = m.Groups[3].ToString().ToCharArray();
            // Each character pair is one slot, so eight pairs give slots of 8 / 8 = 1.0 unit; a
            // trailing odd character is ignored.
            float slotLength = baseTick / (noteCodes.Length/2);

            for (int i = 0; i < noteCodes.Length / 2; i++)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(noteCodes[i * 2]);
                sb.Append(noteCodes[i * 2 + 1]);

                // Folds the pair as base 36: "1Z" gives 1 * 36 + 35 = 71, and "00" gives 0, an
                // empty slot that places nothing.
                int noteCode = sb.ToString().ToUpper().Aggregate(0, (n, c) => n * 36 + "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(c));
                if (noteCode > 0)
                {
                    // The lane is the channel's last digit, with 18 and 19 moved to lanes 6 and 7:
                    // 19 % 10 = 9, then 9 - 2 = 7.
                    int keynum = channel % 10;
                    if (keynum >= 8)
                    {
                        keynum = keynum - 2;
                    }
                    // Measure 2, slot 3 of eight gives y = 2 * 8 + 1.0 * 3 = 19.
                    float y = measure * baseTick + slotLength * i;

                    GameObject note = AddKey(keynum);
                    note.transform.localPosition = new Vector3(0,y);

                    // answerの追加処理
                    if (tmpAnswer[y] == null)
                    {
                        tmpAnswer[y] = new List<ArrayList>();
                    }
                    List<ArrayList> row = (List<ArrayList>)tmpAnswer[y];
                    ArrayList entry = new ArrayList()
                    {
                        keynum,note
                    };

                    oldNotes.Add(note);

                    // answerの値をセットする
                    row.Add(entry);
                }
            }

            return -1;

        }
        else
        {
            return -2;
        }
    }

    /// <summary>
    /// Even lanes get the black key prefab and odd lanes the white one; len raises the note above
    /// minus half of viewportTop.
    /// </summary>
    GameObject AddKey(int i, float len)
    {
        GameObject key;
        if (i % 2 == 0)
        {
            key = blackKey;
        }
        else
        {
            key = whiteKey;
        }

        GameObject note = Instantiate(key, new Vector3(0,  -(viewportTop/2) + len, 0), new Quaternion());
        // Created frozen, so NotesScript's Update leaves it where it was placed.
        note.GetComponent<NotesScript>().is_stop = true;
        return note;
    }
}
