/*
 * Animates a collectible energy ball that a generator turret takes from a pool. It stays invisible
 * for 1.5 s, then appears and bobs. When tapped, it flies to a fixed point, tells the generator
 * the energy was collected and returns itself to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergyBall : MonoBehaviour {

	TurretController myGenerator;

	GameObject prefab;

	LTDescr tween;

	// Use this for initialization
	void Start () {

	}

	public void Init(TurretController turret, GameObject pref) {

		this.prefab = pref;

		this.myGenerator = turret;

		GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);

		StartCoroutine("startTimer");

	}

	IEnumerator startTimer() {

		yield return new WaitForSeconds(1.5f);

		show();

	}

	void show() {

		// Visibility is the guard, so a tap before the timer shows the ball once and a later timer
		// call does nothing.
		if (GetComponent<SpriteRenderer>().color.a > 0.5)
			return;

		GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);

		transform.rotation = PositionChanger.CamRotation;

		float interval = 1.0f;
		Vector3 upMovementVector = transform.up * 0.10f;

		Vector3 moveDestination = transform.position - upMovementVector;

		tween = LeanTween.move(gameObject, moveDestination, interval).setLoopPingPong();

	}

	public void Tapped() {

		show ();
		Release ();

	}

	public void Release() {

		myGenerator.anim.Play("idle");

		SoundControl.Instance.PlayBattleSounds (SoundsType.GeneratorEnergyCollectSound);

		// Stopping the bob first keeps it from fighting the flight tween.
		if (this.tween != null)
		LeanTween.cancel(this.tween.uniqueId);

		float interval = 0.3f;

		Vector3 moveDestination = new Vector3 (-8.2f, 2f, 5f);

		LeanTween.move(gameObject, moveDestination, interval).setOnComplete(() => {myGenerator.EnergyRealised();
		FastPoolManager.GetPool(prefab, true).FastDestroy(this.gameObject);});

	}

	private void OnDisable() {

		LeanTween.cancel(gameObject);

	}

	private void OnDestroy() {

		this.prefab = null;

	}

}
