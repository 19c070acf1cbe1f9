// The scene is built with the player's own code and driven frame by frame as the player does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerTests
{
    // Buttons of keys 1 to 7 under the Premium layout.
    static readonly string[] Keys = { "", "Joystick1Button2", "Joystick1Button6", "Joystick1Button1",
        "Joystick1Button7", "Joystick1Button0", "Joystick1Button4", "Joystick1Button9" };

    public PlayerTests()
    {
        Player.BuildScene();
        Player.Frame("");
    }

    static List<GameObject> Notes(string container, string lane)
    {
        Transform lanes = PlayerLoop.roots.Find(t => t.name == container).Find("Lanes");
        return lanes.Find(lane).Cast<Transform>().Select(t => t.gameObject).ToList();
    }

    static List<GameObject> SongNotes()
    {
        return Enumerable.Range(1, 7).SelectMany(i => Notes("SongLanes", "Lane" + i)).ToList();
    }

    static int Key(GameObject note)
    {
        return int.Parse(note.transform.parent.name.Substring(4));
    }

    static List<int[]> Rows()
    {
        return SongNotes().GroupBy(n => n.transform.localPosition.y).OrderBy(row => row.Key)
            .Select(row => row.Select(Key).OrderBy(k => k).ToArray()).ToList();
    }

    static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    static Color Colour(GameObject note)
    {
        return note.GetComponent<SpriteRenderer>().color;
    }

    /// <summary>
    /// 24 rows, each a note or a pair distance apart, within keys 1 to 7 less the distance and
    /// a step of one apart.
    /// </summary>
    static void AssertStaircase(int distance)
    {
        List<int[]> rows = Rows();
        Assert.Equal(24, rows.Count);
        for (int i = 0; i < rows.Count; i++)
        {
            int key = rows[i][0];
            Assert.Equal(distance == 0 ? new[] { key } : new[] { key, key + distance }, rows[i]);
            Assert.InRange(key, 1, 7 - distance);
            Assert.True(i == 0 || Math.Abs(key - rows[i - 1][0]) == 1);
        }
    }

    [Fact]
    public void ConfigPanelStartsHiddenAndEachClickFlipsIt()
    {
        CanvasGroup panel = GameObject.Find("ConfigPanel").GetComponent<CanvasGroup>();
        Assert.Equal(0, panel.alpha);
        Player.Frame("click Task");
        Assert.Null(GameObject.Find("TaskMessage"));
        Player.Frame("click Config click Task");
        Assert.Equal(1, panel.alpha);
        Assert.Equal("Task", Text("TaskTitle"));
        Player.Frame("click Config");
        Assert.Equal(0, panel.alpha);
    }

    [Fact]
    public void HoveringConfigTurnsItRedUntilLeft()
    {
        Image image = GameObject.Find("Config").GetComponent<Image>();
        Color origin = image.color;
        Player.Frame("enter Config");
        Assert.Equal(new Color(174f / 255f, 44f / 255f, 41f / 255f), image.color);
        Player.Frame("exit Config");
        Assert.Equal(origin, image.color);
    }

    [Fact]
    public void LayoutsReadKeySevenFromDifferentButtons()
    {
        Player.Frame("Joystick1Button9 Joystick1Button13");
        Assert.Single(Notes("InputLanes", "Lane7"));
        Player.Frame("click Config click Normal");
        Player.Frame("Joystick1Button9");
        Assert.Single(Notes("InputLanes", "Lane7"));
        Player.Frame("Joystick1Button13");
        Assert.Equal(2, Notes("InputLanes", "Lane7").Count);
        Player.Frame("click Task CustomHol=-1");
        Assert.Equal(3, Notes("InputLanes", "Lane7").Count);
        Assert.Empty(Notes("SongLanes", "Lane7"));
    }

    [Fact]
    public void PressedNoteFallsFromTheTopOfItsLaneAndGoesOffScreen()
    {
        Player.Frame(Keys[1] + " " + Keys[2]);
        GameObject white = Notes("InputLanes", "Lane1").Single();
        Assert.Equal("WhiteKey(Clone)", white.name);
        Assert.Equal("BlackKey(Clone)", Notes("InputLanes", "Lane2").Single().name);
        Assert.Equal(5, white.transform.position.y);
        Player.Frame("");
        Assert.Equal(4.5f, white.transform.position.y, 3);
        for (int i = 0; i < 28; i++)
        {
            Player.Frame("");
        }
        Assert.Equal(-9.5f, Notes("InputLanes", "Lane1").Single().transform.position.y, 3);
        Player.Frame("");
        Player.Frame("");
        Assert.Empty(Notes("InputLanes", "Lane1"));
    }

    [Fact]
    public void ScratchFollowsTheLayout()
    {
        Player.Frame("Q");
        Assert.Single(Notes("InputLanes", "LaneS"));
        Player.Frame("click Config click Normal");
        Player.Frame("CustomVer=1");
        Assert.Equal(2, Notes("InputLanes", "LaneS").Count);
    }

    [Fact]
    public void SimpleHidesTheTaskAndChecksNoPress()
    {
        Assert.Null(GameObject.Find("SongLanes"));
        Assert.Null(GameObject.Find("TaskMessage"));
        Player.Frame(Keys[2]);
        Assert.NotEqual(Color.red, Colour(Notes("InputLanes", "Lane2").Single()));
    }

    [Fact]
    public void StaircaseCountsEachClearedRow()
    {
        Player.Frame("click Config click EndlessStaircase");
        AssertStaircase(0);
        Assert.Equal("Staircase", Text("TaskTitle"));
        Assert.Equal("0", Text("TaskCount"));
        Player.Frame(Keys[Rows()[0][0]]);
        Assert.Equal("1", Text("TaskCount"));
        Assert.Equal(23, Rows().Count);
    }

    [Fact]
    public void MultipleStaircaseLaysPairsThatFollowTheSlider()
    {
        Player.Frame("click Config click EndlessStaircase");
        Player.Frame("click MultipleStaircase");
        AssertStaircase(1);
        for (int distance = 2; distance <= 5; distance++)
        {
            Player.Frame("set MultipleDistance " + distance);
            AssertStaircase(distance);
        }
    }

    [Fact]
    public void TaskLaysTheChartAndBuildsTheNextWhenCleared()
    {
        // Lane and height of each note the shipped chart's key lines place; its other channels
        // place none.
        string[] chart = { "1@0", "2@2", "3@4", "4@6", "5@8", "6@4", "7@0" };
        Func<IEnumerable<string>> layout = () => SongNotes().Select(n => Key(n) + "@" + n.transform.localPosition.y);
        Player.Frame("click Config click Task");
        Assert.Equal(chart, layout());
        Assert.Equal("Task", Text("TaskTitle"));
        Assert.Equal("1", Text("TaskCount"));
        foreach (int[] row in Rows())
        {
            Player.Frame(string.Join(" ", row.Select(k => Keys[k])));
        }
        Assert.Equal("2", Text("TaskCount"));
        Assert.Equal(chart, layout());
    }

    [Fact]
    public void RightKeyClearsTheLowestNoteAndAnyOtherTurnsRed()
    {
        Player.Frame("click Config click Task");
        Player.Frame(Keys[1]);
        Assert.Empty(Notes("SongLanes", "Lane1"));
        Assert.Equal(new Vector3(-3, -4), GameObject.Find("NoteEffect(Clone)").transform.position);
        Assert.NotEqual(Color.red, Colour(Notes("InputLanes", "Lane1").Single()));
        Player.Frame(Keys[2]);
        Assert.Equal(Color.red, Colour(Notes("InputLanes", "Lane2").Single()));
    }
}
