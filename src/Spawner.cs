/*
 * Runs the enemy waves of a level. While spawning is on, a countdown calls SpawnWave. SpawnWave
 * either drops a flying heart for damaged heroes or fills a power budget, maxPower, with random
 * eligible waves. maxPower starts at 5 and rises by 10 each powerTickDelay to 35 (5, 15, 25, 35).
 * When no wave fits, LevelUp loads the next level's wave set, and level 7 ends spawning and queues
 * the devil. On normal levels a 100 s timer pauses waves for a politician, who appears once
 * enemiesOnScene reaches zero. On boss levels a progress bar fills instead and levels up when
 * full.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Spawner : MonoBehaviour {
	[System.Serializable]
	public struct EnemyData {
		public GameObject enemyPrefab;
		public Vector3 spawnPosition;
		public bool useSpawnYRange;
		public float spawnYRange;
		public bool ignoreSpawnOffset;
		public Vector3 spawnOffset;
	}
	[System.Serializable]
	public struct WaveData {
		public string name;
		/// <summary>
		/// A wave is eligible only while its power ≤ current maxPower ≤ its maxPower.
		/// </summary>
		public int power;
		public int maxPower;
		public float spawnDelay;
		public WaveStruct[] groups;
	}
	[System.Serializable]
	public struct WaveStruct {
		/// <summary>
		/// Index into enemiesData.
		/// </summary>
		public int enemyID;
		public int count;
	}
	public bool spawning = false;
	public float spawnDelay;
	public float spawnCD;
	public float powerTickDelay;
	private float powerTickCD;
	private float politicianCD;
	private float politicianDelay = 100f;
	public bool bossLevel;
	private string lastWaveName;
	private int wavePower;
	/// <summary>
	/// Raised for each wave spawn and by SpawnedEnemy, and lowered by EnemyDestroyed.
	/// </summary>
	public int enemiesOnScene;
	public int level = 1;
	private int maxPower = 5;
	private float spawnDistance;
	private bool spawnPolitician = false;
	private bool spawnDevil = false;
	public GameObject politicianPrefab;
	public GameObject devilPrefab;
	public EnemyData[] enemiesData;
	public WaveData[] wavesData;
	public WaveData[] level2Waves;
	public WaveData[] level3Waves;
	public WaveData[] level4Waves;
	public WaveData[] level5Waves;
	public WaveData[] level6Waves;
	public GameObject flyingHeart;
	/// <summary>
	/// Counts SpawnWave calls, not seconds.
	/// </summary>
	private int heartSpawnCD;
	private int heartSpawnDelay = 3;
	public float attackPosition;
	private GameManager gameManager;
	private AudioSource audioSource;
	//Progress bar
	public Image ProgressBar;

	
	public float progressBarSpeed = 2f;
	private float progress = 0f;
	private float targetProgress = 0f; // for animation

	/// <summary>
	/// Start resets this to 45, or to 225 on boss levels.
	/// </summary>
	private float maxProgress = 45f;
	
	private void Start() {
		spawnCD = spawnDelay;
		powerTickCD = powerTickDelay;
		politicianCD = politicianDelay;
		heartSpawnCD = heartSpawnDelay;
		
		gameManager = FindObjectOfType<GameManager>();
		audioSource = gameObject.AddComponent<AudioSource>();

		maxProgress = 45;
		if (bossLevel) {
			// Progress gains one unit per second, so a boss level runs 45 × 5 = 225 s before
			// leveling up.
			maxProgress *= 5;
		}
		if (level > 1) {
			// SetLevel subtracts one and LevelUp adds it back, which loads this level's wave set.
			// Level 1 keeps wavesData as assigned.
			SetLevel(level);
		}
	}
	
	private void Update () {
		// The politician and the devil both wait for an empty scene, and spawning stays off
		// meanwhile.
		if (spawnPolitician && enemiesOnScene == 0) {
			SpawnPolitician();
		} else if (spawnDevil && enemiesOnScene == 0) {
			SpawnDevil();
		} else if (spawning) {
			powerTickCD -= Time.deltaTime;
			if (powerTickCD <= 0f) {
				powerTickCD = powerTickDelay;
				if (maxPower < 35) {
					maxPower += 10;
				}
			}
			if (bossLevel) {
				if (progress < maxProgress) {
					progress += Time.deltaTime;
					if (progress > maxProgress) {
						// Once progress passes maxProgress it is clamped to that value. The check
						// above then fails, so LevelUp runs only once.
						progress = maxProgress;
						LevelUp();
					}
					SetProgressBar(progress/maxProgress);
				}
			} else {
				politicianCD -= Time.deltaTime;
				// Spawning stays off until PoliticianGone turns it back on.
				if (politicianCD <= 0f) {
					spawning = false;
					spawnPolitician = true;
					politicianCD = politicianDelay;
					return;
				}
			}
			
			spawnCD -= Time.deltaTime;
			if (spawnCD <= 0f) {
				// SpawnWave sets the next delay. If it leveled up instead, spawnCD stays at or
				// below zero, so the next frame tries again with the new wave set.
				SpawnWave();
			}
		}
	}

		
	private void UpdateProgressBar() {
		 
		
		// Moves progress toward targetProgress at progressBarSpeed units per second. For example,
		// at speed 2 a 10-unit gap closes in 5 s.
		if (progress != targetProgress) {
			if (progress < targetProgress) {
				progress += progressBarSpeed*Time.deltaTime;
				if (progress > targetProgress)
					progress = targetProgress; 
			} else {
				progress -= progressBarSpeed*Time.deltaTime;
				if (progress < 0f)
					progress = 0f; 
			}
		}
		
		ProgressBar.fillAmount = progress/maxProgress;
		
	}
	
	/// <summary>
	/// Expects a 0–1 fraction.
	/// </summary>
	public void SetProgressBar(float percentage) {
		ProgressBar.fillAmount = percentage;
	}
	
	
	private void SpawnWave() {
		// A heart drops only when at least 3 calls have passed and heroes are damaged. Until then
		// the counter keeps falling, so the first later call with damage spawns one.
		heartSpawnCD--;
		if (heartSpawnCD <= 0 && gameManager.HeroesAreDamaged()) {
			heartSpawnCD = heartSpawnDelay;
			spawnCD = 2f;
			Instantiate(flyingHeart, Vector3.right * Random.Range(11f, 13f) + Vector3.up * 2f, Quaternion.identity);
		} else {
			var validWaves = new List<WaveData>();
			for (int i = 0; i < wavesData.Length; i++) {
				// Besides the power window, the wave just used is skipped by name, and waves
				// without groups are skipped too. For example, at maxPower 15 a wave with power 10
				// and maxPower 25 qualifies, but one with power 20 doesn't.
				if (wavesData[i].groups.Length > 0 && wavesData[i].maxPower >= maxPower && wavesData[i].power <= maxPower && wavesData[i].name != lastWaveName) {
					validWaves.Add(wavesData[i]);
				}
			}
				
			if (validWaves.Count > 0) {
				SpawnFromWavePool(validWaves);
			} else {
				LevelUp();
			}
		}
	}
	
	/// <summary>
	/// Adds random waves from the pool until their summed power reaches maxPower. For example, at
	/// budget 15, a first wave of power 10 leaves room for 5: larger waves are discarded, and a
	/// power-5 wave completes the wave. The pool list is consumed as it goes.
	/// </summary>
	private void SpawnFromWavePool(List<WaveData> wavePool) {
		wavePower = 0;
		Enemy enemy;
		GameObject spawnedEnemy;
		int enemyID;
		Vector3 spawnPosition;
		float spawnY;
		int i = Random.Range(0, wavePool.Count);
		while (wavePower < maxPower) {
			wavePower += wavePool[i].power;
			// The next delay becomes the longest spawnDelay of the waves used.
			if (spawnCD < wavePool[i].spawnDelay) {
				spawnCD = wavePool[i].spawnDelay;
			}
			
			// Only the last wave picked is barred on the next call.
			lastWaveName = wavePool[i].name;
			for (int j = 0; j < wavePool[i].groups.Length; j++) {
				enemyID = wavePool[i].groups[j].enemyID;
				// The position restarts at the type's base for each group, so each group's first
				// enemy is always at the base. Later ones step by spawnOffset. With useSpawnYRange
				// they get y = base y + r and z = r, for a random r in [0, spawnYRange].
				spawnPosition = enemiesData[enemyID].spawnPosition;
				for (int k = 0; k < wavePool[i].groups[j].count; k++) {
					enemiesOnScene++;
					spawnedEnemy = Instantiate(enemiesData[enemyID].enemyPrefab, spawnPosition, Quaternion.identity);
					enemy = spawnedEnemy.GetComponent<Enemy>();
					enemy.audioSource = audioSource;
					// Shifts each enemy's own attackPosition by the spawner's current offset.
					enemy.attackPosition += attackPosition;
					if (!enemiesData[enemyID].ignoreSpawnOffset) {
						spawnPosition += enemiesData[enemyID].spawnOffset;
					}
					if (enemiesData[enemyID].useSpawnYRange) {
						spawnY = Random.Range(0f, enemiesData[enemyID].spawnYRange);
						spawnPosition = new Vector3(spawnPosition.x, enemiesData[enemyID].spawnPosition.y + spawnY, spawnY);
					}
				}
			}
			wavePool.RemoveAt(i);
			// Draws remaining waves at random and drops any that would exceed maxPower. An emptied
			// pool ends the wave even under budget.
			while (true) {
				if (wavePool.Count == 0) {
					return;
				}
				i = Random.Range(0, wavePool.Count);
				if (wavePower + wavePool[i].power > maxPower) {
					wavePool.RemoveAt(i);
				} else {
					break;
				}
			}
		}
	}
	
	public void SpawnPolitician() {
		spawnPolitician = false;
		Enemy enemy;
		GameObject spawnedEnemy;
		// The politician and the devil come in at fixed positions and are not counted in
		// enemiesOnScene.
		Vector3 spawnPosition = new Vector3(11.5f, -3.9f);
		spawnedEnemy = Instantiate(politicianPrefab, spawnPosition, Quaternion.identity);
		enemy = spawnedEnemy.GetComponent<Enemy>();
		enemy.audioSource = audioSource;
	}
	
	public void SpawnDevil() {
		spawnDevil = false;
		Enemy enemy;
		GameObject spawnedEnemy;
		Vector3 spawnPosition = new Vector3(12.5f, -3.8f);
		spawnedEnemy = Instantiate(devilPrefab, spawnPosition, Quaternion.identity);
		enemy = spawnedEnemy.GetComponent<Enemy>();
		enemy.audioSource = audioSource;
		// Sets the bar's animation target to 270 units.
		targetProgress = 270;
	}
	
	public void SpawnRat(Vector3 spawnPosition) {
		// Spawns enemiesData index 0 (index 7 in SpawnGargoyle) outside the wave count, with
		// countDeath cleared.
		GameObject spawnedEnemy = Instantiate(enemiesData[0].enemyPrefab, spawnPosition, Quaternion.identity);
		Enemy enemy = spawnedEnemy.GetComponent<Enemy>();
		enemy.audioSource = audioSource;
		enemy.attackPosition += attackPosition;
		enemy.countDeath = false;
	}
	
	public void SpawnGargoyle(Vector3 spawnPosition) {
		GameObject spawnedEnemy = Instantiate(enemiesData[7].enemyPrefab, spawnPosition, Quaternion.identity);
		Enemy enemy = spawnedEnemy.GetComponent<Enemy>();
		enemy.audioSource = audioSource;
		enemy.attackPosition += attackPosition;
		enemy.countDeath = false;
	}
	
	public void ToggleSpawning(bool active) {
		spawning = active;
	}
	
	public void UpdateAttackPosition(float updateAmount) {
		// Existing enemies are shifted too, so old and new ones use the same offset.
		attackPosition += updateAmount;
		Enemy[] enemies = FindObjectsOfType<Enemy>();
		foreach (Enemy enemy in enemies) {
			enemy.attackPosition += updateAmount;
		}
	}

	public void ResetLevel() {
		// Leaves level, wave set and the spawning flag as they are.
		attackPosition = 0f;
		enemiesOnScene = 0;
		maxPower = 5;
		politicianCD = politicianDelay;
		powerTickCD = powerTickDelay;
		spawnCD = 1f;
	}
	
	public void SetPower(int power) {
		maxPower = power;
	}
	
	public void SetLevel(int level) {
		this.level = level - 1;
		LevelUp();
	}
	
	public void LevelUp() {
		// maxPower and the power timer restart with each level. Levels above 7 change no wave set.
		level++;
		maxPower = 5;
		powerTickCD = powerTickDelay;
		spawnDistance = 0f;
		if (level == 2) {
			wavesData = level2Waves;
		} else if (level == 3) {
			wavesData = level3Waves;
		} else if (level == 4) {
			wavesData = level4Waves;
		} else if (level == 5) {
			wavesData = level5Waves;
		} else if (level == 6) {
			wavesData = level6Waves;
		} else if (level == 7) {
			spawning = false;
			// Update spawns the devil once the scene is empty.
			spawnDevil = true;
			spawnPolitician = false;
		}
	}
	
	public void EnemyDestroyed() {
		// Counts down only during Playing and never below zero. If the last enemy dies with the
		// next wave more than 2 s away, that wave is triggered at once.
		if (enemiesOnScene > 0 && gameManager.gameState == "Playing") {
			enemiesOnScene--;
			if (enemiesOnScene == 0 && spawnCD > 2f) {
				spawnCD = 0f;
			}
		}
	}
	
	public void SpawnedEnemy() {
		// For enemies created outside this spawner's wave code.
		enemiesOnScene++;
	}
	
	public void PoliticianGone() {
		spawning = true;
		// Waves resume 3 s after the politician leaves.
		spawnCD = 3f;
	}
	
	//Progress bar setter
	public void SetProgress(float targetProgress) {
		this.targetProgress = targetProgress;
	}
 
}
