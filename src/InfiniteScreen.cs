/*
 * Shows the endless-mode best score and wave from the local save. Once the player is signed in to
 * the social platform, it fetches leaderboard data and replaces those texts with the higher of the
 * local and remote values, plus a global rank and a rank among friends. Update polls CheckScores
 * every frame, so the fetch starts on the first authenticated frame, and the displayed flag makes
 * it run only once per instance. Friends are loaded first because the iOS query filters by friend
 * ids and the Android query sizes its page by the friend count. Results arrive in OnScores and
 * OnTime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class InfiniteScreen : MonoBehaviour
{
	public Text score;
	public Text wave;
	public Text rank;
	public Text friendsRank;
	public Button gameCenterButton;

	/// <summary>
	/// Set once the fetch has started for this component, so the per-frame CheckScores call does
	/// not request scores again.
	/// </summary>
	private bool displayed;
	/// <summary>
	/// Static, so once a friend list has loaded successfully, later instances skip LoadFriends and
	/// go straight to the score queries.
	/// </summary>
	private static bool friendsLoaded;

	private void Start()
	{
		// Get save and display
		if (!Save.instance.IsInfiniteLevelAvailable())
		{
			// With the endless level locked, the texts keep their scene values and the button gets
			// no listener.
			return;
		}

		score.text = Save.instance.GetInfiniteHighscore().ToString(CultureInfo.InvariantCulture);
		wave.text = Save.instance.GetInfiniteHighestWave().ToString(CultureInfo.InvariantCulture);

		// Placeholders until a fetch starts; CheckScores blanks them while loading, and
		// OnFriendsLoaded or OnScores sets the final text.
		rank.text = "Unavailable";
		friendsRank.text = "Unavailable";

		CheckScores();

		gameCenterButton.interactable = Social.localUser.authenticated;
		gameCenterButton.onClick.AddListener(OnGameCenter);
	}

	private void CheckScores()
	{
		if (displayed || !Social.localUser.authenticated)
		{
			return;
		}

		// Left blank while the request is in flight.
		rank.text = string.Empty;
		friendsRank.text = string.Empty;

		displayed = true;

		if (!friendsLoaded)
		{
			Debug.Log("Loading friends");
			Social.localUser.LoadFriends(OnFriendsLoaded);
		}
		else
		{
			OnFriendsLoaded(true);
		}
	}

	private void Update()
	{
		CheckScores();
		gameCenterButton.interactable = Social.localUser.authenticated;
	}

	private void OnFriendsLoaded(bool success)
	{
		Debug.Log("Loading friends success : " + success);

		if (!success)
		{
			rank.text = "Unavailable";
			friendsRank.text = "Unavailable";
			return;
		}

		Debug.Log(Social.localUser.friends.Length + " friend(s) loaded");
		friendsLoaded = true;

		Debug.Log("Loading Endless mode highscore");

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			ILeaderboard leaderboard = Social.CreateLeaderboard();
			leaderboard.id = "score.0";

			// The iOS query is limited to the friends plus the local user, so the returned scores
			// form the friends ranking that OnScores rebuilds.
			List<string> userFilter = Social.localUser.friends.Select(friend => friend.id)
				.ToList();
			userFilter.Add(Social.localUser.id);

			leaderboard.SetUserFilter(userFilter.ToArray());
			leaderboard.LoadScores(scores => OnScores(scores, leaderboard.localUserScore, leaderboard.scores));

			ILeaderboard timeLeaderboard = Social.CreateLeaderboard();
			timeLeaderboard.id = "time.0";
			// Only the player's own value is needed from the wave leaderboard.
			timeLeaderboard.SetUserFilter(new[] { Social.localUser.id });
			timeLeaderboard.LoadScores(scores => OnTime(scores, timeLeaderboard.localUserScore));
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// Requests a player-centered page from the social collection, sized to the friend
			// count plus one so it can hold every friend and the player.
			PlayGamesPlatform.Instance.LoadScores(Leaderboards.GetByName("score.0"),
				LeaderboardStart.PlayerCentered, Social.localUser.friends.Length + 1,
				LeaderboardCollection.Social, LeaderboardTimeSpan.AllTime, // (iOS is All Time by default)
				data => OnScores(data.Valid, data.PlayerScore, data.Scores));
			PlayGamesPlatform.Instance.LoadScores(Leaderboards.GetByName("time.0"),
				LeaderboardStart.PlayerCentered, 1,
				LeaderboardCollection.Social, LeaderboardTimeSpan.AllTime, // (iOS is All Time by default)
				data => OnTime(data.Valid, data.PlayerScore));
		}
	}

	private void OnTime(bool success, IScore playerScore)
	{
		if (success)
		{
			Debug.Log("Endless mode max wave loaded");
			if (playerScore != null)
			{
				Debug.Log(string.Format("Player max wave : {0}", playerScore.value));

				// Keeps the higher of the leaderboard value and the saved wave, so a local record
				// that has not reached the leaderboard still shows.
				wave.text = Mathf.Max(playerScore.value, Save.instance.GetInfiniteHighestWave()).ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				Debug.Log("No Player max wave found.");
			}
		}
		else
		{
			Debug.Log("Endless mode max wave load failed");
		}
	}

	private void OnScores(bool success, IScore playerScore, ICollection<IScore> scores)
	{
		if (success)
		{
			Debug.Log(String.Format("Endless mode highscore loaded with {0} result(s)", scores.Count));
			if (playerScore != null)
			{
				Debug.Log(String.Format("Player score : {0} / Player rank : {1}", playerScore.value, playerScore.rank));
				score.text = Mathf.Max(playerScore.value, Save.instance.GetInfiniteHighscore()).ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				Debug.Log("No Player score found.");
			}

			foreach (IScore entry in scores)
			{
				Debug.Log(String.Format("Entry {0} : {1} / Player rank : {2}", entry.userID, entry.value, entry.rank));
			}

			// A rank of 0 is treated as no place on the global board.
			if (playerScore != null && playerScore.rank != 0)
			{
				rank.text = "#" + playerScore.rank;
			}
			else
			{
				rank.text = "Not ranked";
			}

			// The friends ranking is rebuilt locally. The player's own score is appended if the
			// query did not return it, the list is sorted by value descending, and the player's
			// index plus one is the rank. OrderByDescending is stable, so on a tie the appended
			// player stays after friends with the same value. Example: friend A 900, player 700,
			// friend B 500 gives index 1, shown as "#2 (#1 : A)".
			List<IScore> list = scores.ToList();
			if (playerScore != null)
			{
				int playerEntryIndex = list.FindIndex(s => s.userID.Equals(Social.localUser.id));
				if (playerEntryIndex == -1)
				{
					list.Add(playerScore);
				}
			}

			list = list.OrderByDescending(s => s.value)
				.ToList();

			int playerIndex = list.FindIndex(s => s.userID.Equals(Social.localUser.id));

			if (playerIndex >= 0)
			{
				friendsRank.text = "#" + (playerIndex + 1);

				// Names the entry directly ahead, but only when its id matches a loaded friend
				// profile.
				if (playerIndex > 0)
				{
					string bestFriendId = list[playerIndex - 1].userID;
					IUserProfile firstBeforePlayer = Social.localUser.friends.FirstOrDefault(profile => profile.id.Equals(bestFriendId));
					if (firstBeforePlayer != null)
						friendsRank.text += " (#" + playerIndex + " : " + firstBeforePlayer.userName + ")";
				}
			}
			else
			{
				// When the player has no score at all, they are placed one below the last entry;
				// two entries give "#3 (#2 : name of the last)".
				friendsRank.text = "#" + (list.Count + 1);

				if (list.Count > 0)
				{
					string worstFriendId = list[list.Count - 1].userID;
					IUserProfile lastAfterPlayer = Social.localUser.friends.FirstOrDefault(profile => profile.id.Equals(worstFriendId));
					if (lastAfterPlayer != null)
						friendsRank.text += " (#" + list.Count + " : " + lastAfterPlayer.userName + ")";
				}
			}
		}
		else
		{
			Debug.Log("Endless mode highscore load failed");

			rank.text = "Unavailable";
			friendsRank.text = "Unavailable";
		}
	}

	private void OnGameCenter()
	{
		// Plays the button sound and opens the native leaderboard on iOS or Android, then logs a
		// leaderboard screen visit; on other platforms only the sound and the visit happen.
		FMODUtils.Play(Sounds.uiBtnGameCenter, false, transform);

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameCenterManager.ShowLeaderboard("score.0", GK_TimeSpan.ALL_TIME);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI(Leaderboards.GetByName("score.0"), LeaderboardTimeSpan.AllTime, null);
		}

		KPI.ScreenVisit(ScreenName.Leaderboard);
	}
}
