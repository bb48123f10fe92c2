/*
 * Scatters the listed bats to random points near x 4.3–5, y ±0.5, then glides each one back to a
 * recorded target.
 */
using System.Collections.Generic;
using UnityEngine;

public class VictoryBats : MonoBehaviour {
	public float speed;
	public List<GameObject> bats;
	private List<Vector3> positions;
	private Vector3 spawnPosition;
	
	private void Start () {
		spawnPosition = transform.position;
		// Detaching with this object at the origin records each bat's offset from it (when it is
		// unrotated and unscaled). So the targets lie around the origin, not around spawnPosition.
		transform.position = Vector3.zero;
		positions = new List<Vector3>();
		for (int i = 0; i < bats.Count; i++) {
			bats[i].transform.SetParent(null);
			positions.Add(bats[i].transform.position);
			bats[i].transform.position = Vector3.right * Random.Range(4.3f, 5f) + Vector3.up * Random.Range(-0.5f, 0.5f);
		}
		transform.position = spawnPosition;
	}
	
	private void Update () {
		for (int i = 0; i < bats.Count; i++) {
			// speed is a distance per frame, not per second.
			bats[i].transform.position = Vector3.MoveTowards(bats[i].transform.position, positions[i], speed);
		}
	}
}
