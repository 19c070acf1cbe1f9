/*
 * Spawns key and scratch objects under named child lanes of lanes, each at viewportTop offset by
 * the lanes' vertical position; lanes and viewportTop are never set here, so they must be assigned
 * first.
 */
using UnityEngine;

public class LaneScript : MonoBehaviour
{
    public GameObject blackKey, whiteKey, scratch;
    public GameObject laneContainer;
    protected GameObject lanes;
    protected float viewportTop;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    protected GameObject AddKey(int i)
    {
        GameObject key;
        // Even indices take the black key and odd ones the white; i = 3 gives whiteKey in "Lane3".
        if (i % 2 == 0)
            key = blackKey;
        else
            key = whiteKey;

        var lane = lanes.transform.Find("Lane" + i).gameObject; //get lane by name
        // With lanes at local y -5 and viewportTop 10, y is 15.
        Vector3 location = new Vector3(0, -lanes.transform.localPosition.y + viewportTop);
        GameObject newKey = GameObject.Instantiate<GameObject>(key, location, new Quaternion(), lane.transform);
        // Instantiate treats the given position as world space, so it is reapplied here as local
        // to the lane.
        newKey.transform.localPosition = location;

        return newKey;
    }

    protected GameObject AddScratch()
    {
        var lane = lanes.transform.Find("LaneS").gameObject; //get lane by name
        Vector3 location = new Vector3(0, -lanes.transform.localPosition.y + viewportTop);
        GameObject newKey = GameObject.Instantiate<GameObject>(scratch, location, new Quaternion(), lane.transform);
        newKey.transform.localPosition = location;

        return newKey;
    }
}
