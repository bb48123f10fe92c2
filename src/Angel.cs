/*
 * While phase is 1 the object sinks at speed until y reaches 1.6. It then deals 1000 damage to
 * every Enemy, loops a hover animation and runs a 10 second countdown before calling LevelDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Angel : MonoBehaviour
{
	public int phase;
	public float speed;

	SkeletonAnimation skelAnimation;
	float backToMenuCD = 10;

	void Start()
	{
		skelAnimation = GetComponent<SkeletonAnimation>();
	}
	
	void Update()
	{
		if (phase == 1)
		{
			transform.position += Vector3.down * speed * Time.deltaTime;
			if (transform.position.y <= 1.6f)
			{
				phase = 2;
				foreach (var enemy in FindObjectsOfType<Enemy>())
				{
					enemy.TakeDamage(1000, false);
				}
				skelAnimation.state.AddAnimation(0, "FLY_STAY", true, 0);
				// The heroes ascend 2 seconds before that countdown ends, with the delay taken
				// from the current backToMenuCD value.
				StartCoroutine(AscendHeroes(backToMenuCD - 2));
			}
		}
		else if (phase == 2)
		{
			backToMenuCD -= Time.deltaTime;
			if (backToMenuCD <= 0)
			{
				phase = 3;
				FindObjectOfType<GameManager>().LevelDone();
			}
		}
	}

	IEnumerator AscendHeroes(float delay)
	{
		yield return new WaitForSeconds(delay);
		foreach (var character in FindObjectsOfType<Character>())
		{
			character.Ascend();
		}
	}
}
