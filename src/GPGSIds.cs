/*
 * Holds leaderboard identifier constants, so each leaderboard's id is defined once and referenced
 * by name.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

public static class GPGSIds
{
	public const string leaderboard_completed_levels = "LEADERBOARD_ID_COMPLETED_LEVELS";
	public const string leaderboard_drop_sato_and_quit = "LEADERBOARD_ID_DROP_SATO_AND_QUIT";
	public const string leaderboard_number_of_dropped_sato = "LEADERBOARD_ID_NUMBER_OF_DROPPED_SATO";
	public const string leaderboard_without_sato = "LEADERBOARD_ID_WITHOUT_SATO";
}
