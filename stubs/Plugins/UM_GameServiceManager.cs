// Stand-in for the cross-platform game-services plug-in's leaderboards (UM_GameServiceManager and
// its state, result, leaderboard and score types): Connect signs the player in at once; while signed
// in, SubmitScore keeps the best score of each board; ShowLeaderBoardUI prints the board.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public enum UM_ConnectionState
{
	UNKNOWN,
	CONNECTING,
	CONNECTED,
	DISCONNECTED
}

// Only the all-time global score is kept.
public enum UM_TimeSpan
{
	ALL_TIME
}

public enum UM_CollectionType
{
	GLOBAL
}

public class UM_Score
{
	internal UM_Score(long score)
	{
		LongScore = score;
	}

	public long LongScore { get; private set; }
}

public class UM_Leaderboard
{
	private UM_Score bestScore;

	/// <summary>The player's best score on this board, or null before any.</summary>
	public UM_Score GetCurrentPlayerScore(UM_TimeSpan timeSpan, UM_CollectionType collection)
	{
		return bestScore;
	}

	internal void Submit(long score)
	{
		if (bestScore == null || score > bestScore.LongScore)
		{
			bestScore = new UM_Score(score);
		}
	}
}

public class UM_LeaderboardResult : UM_BaseResult
{
	internal UM_LeaderboardResult(UM_Leaderboard leaderboard)
	{
		Leaderboard = leaderboard;
	}

	internal UM_LeaderboardResult(Error error) : base(error)
	{
	}

	public UM_Leaderboard Leaderboard { get; private set; }
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected;
	// Raised when the player signs out, which the stand-in's player never does.
	public static event Action OnPlayerDisconnected;
	public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;

	private UM_ConnectionState connectionState = UM_ConnectionState.UNKNOWN;
	private readonly Dictionary<string, UM_Leaderboard> leaderboards = new Dictionary<string, UM_Leaderboard>();

	public UM_ConnectionState ConnectionSate
	{
		get { return connectionState; }
	}

	internal static void ResetStandIn()
	{
		OnPlayerConnected = null;
		OnPlayerDisconnected = null;
		ActionScoreSubmitted = null;
	}

	public void Connect()
	{
		if (connectionState == UM_ConnectionState.CONNECTED)
		{
			return;
		}
		connectionState = UM_ConnectionState.CONNECTED;
		Debug.Log("[Game services] Signed in: welcome back, Player");
		if (OnPlayerConnected != null)
		{
			OnPlayerConnected();
		}
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		UM_LeaderboardResult result;
		if (connectionState != UM_ConnectionState.CONNECTED)
		{
			result = new UM_LeaderboardResult(new Error(1, "The player is not signed in"));
		}
		else
		{
			UM_Leaderboard leaderboard = GetLeaderboard(leaderboardId);
			leaderboard.Submit(score);
			result = new UM_LeaderboardResult(leaderboard);
		}
		if (ActionScoreSubmitted != null)
		{
			ActionScoreSubmitted(result);
		}
	}

	public void ShowLeaderBoardUI(string leaderboardId)
	{
		if (connectionState != UM_ConnectionState.CONNECTED)
		{
			Debug.Log("[Game services] Sign in to see the leaderboards");
			return;
		}
		UM_Score score = GetLeaderboard(leaderboardId).GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
		Debug.Log("[Leaderboard " + leaderboardId + "] Your best score: " + (score == null ? "none yet" : score.LongScore.ToString()));
	}

	private UM_Leaderboard GetLeaderboard(string leaderboardId)
	{
		UM_Leaderboard leaderboard;
		if (!leaderboards.TryGetValue(leaderboardId, out leaderboard))
		{
			leaderboard = new UM_Leaderboard();
			leaderboards.Add(leaderboardId, leaderboard);
		}
		return leaderboard;
	}
}
