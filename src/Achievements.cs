/*
 * Wraps the Play Games platform for sign-in, the achievements screen and achievement progress, and
 * keeps its object alive across scene loads. Initialize activates PlayGamesPlatform as the active
 * Social platform, which the Social calls here rely on. Every reporting call does nothing while
 * the local user is not signed in.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Achievements : MonoBehaviour {
	public ToggleButton loginButton;


	void Start () {
		DontDestroyOnLoad (gameObject);
	}
	
	void Update () {
		
	}

	public void Initialize() {	
		PlayGamesPlatform.Activate();
	}

	/// <summary>
	/// Works as a sign-in/sign-out switch. loginButton is updated only with the result of a sign-in
	/// attempt, never on sign-out.
	/// </summary>
	public void Toggle() {
		if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.SignOut();
		} else {
			Social.localUser.Authenticate((bool success) => {
				if (loginButton != null) {
					loginButton.SetButton(success);
				}
			});
		}
	}

	public void ShowAchievements() {
		if (Social.localUser.authenticated) {
			Social.ShowAchievementsUI();
		} else {
			// When signed out, this starts sign-in instead, and the achievements screen is not
			// opened afterwards.
			Toggle();
		}
	}

	public bool IsSignedIn() {
		return Social.localUser.authenticated;
	}

	public void UnlockAchievement(string achievementID) {
		if (Social.localUser.authenticated) {
			// A progress of 100 marks the achievement complete. The result callback ignores
			// success.
			Social.ReportProgress(achievementID, 100, 
				(bool success) => {
				}
			);
		}
	}

	public void IncrementAchievement(string achievementID) {
		if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.IncrementAchievement(achievementID, 1, (bool success) => {
			});
		}
	}
}
