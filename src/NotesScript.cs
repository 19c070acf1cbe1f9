/*
 * Moves its object down 5 world units per second from its y at Start unless is_stop is set, and
 * destroys it once it falls below twice the negated viewportTop.
 */
using UnityEngine;

public class NotesScript : MonoBehaviour {

	private float seconds;
	private float viewportTop;
	private float startY;
    public bool is_stop;

    void Start () {
		seconds = 0;
		Camera cam = Camera.main;
		viewportTop = -cam.ScreenToWorldPoint(new Vector3 (0, 0, 0)).y;

        startY = transform.position.y;
	}
	
	void Update () {
        if (is_stop)
        {
            return;
        }

        seconds += Time.deltaTime;
		Vector3 position = transform.position;

		transform.position = new Vector3(position.x, startY - seconds * 5, position.z);
		if (transform.position.y < -viewportTop * 2) {
			Destroy(gameObject);
		}
	}
}
