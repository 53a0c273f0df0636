/*
 * Passes the GameObject's 2D collision and trigger enter events on to delegates that other code
 * assigns through the two properties. This lets a listener react to contacts on an object it does
 * not own. Each event is dropped while its delegate is null.
 */
using UnityEngine;

public class PostCollisionMessage : MonoBehaviour {

	public delegate void CollisionEnterAction(Collision2D collision);
	public delegate void TriggerEnterAction(Collider2D collision);

	GameMode mode;
	CollisionEnterAction collisionAction;
	TriggerEnterAction triggerAction;

	public CollisionEnterAction CollisionAction {
		get {
			return collisionAction;
		}
		set {
			collisionAction = value;
		}
	}

	public TriggerEnterAction TriggerAction {
		get {
			return triggerAction;
		}
		set {
			triggerAction = value;
		}
	}

	void Start () {
	}

	void Update () {
	}

	public void OnCollisionEnter2D(Collision2D collision){
		if (collisionAction != null)
			collisionAction (collision);
	}

	public void OnTriggerEnter2D(Collider2D collision){
		if (triggerAction != null)
			triggerAction (collision);
	}
}
