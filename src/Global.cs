/*
 * Holds static per-team defaults and minimums for tickets, capture rewards and respawn delays;
 * game-mode code uses the defaults as PlayerPrefs fallbacks.
 */
using UnityEngine;

public class Global : MonoBehaviour
{
	public static int team0TicketsGainedOnCaptureDefault = 15;

	public static int team1TicketsGainedOnCaptureDefault = 15;

	public static int team0MaxTicketCountDefault = 1;

	public static int team1MaxTicketCountDefault = 1;

	public static int team0StartingTicketCountDefault = 1;

	public static int team1StartingTicketCountDefault = 1;

	public static int team0RespawnDelayDefault = 10;

	public static int team1RespawnDelayDefault = 10;

	public static int team0TankRespawnDelayDefault = 10;

	public static int team1TankRespawnDelayDefault = 10;

	/// <summary>
	/// These ticket minimums have no initializer, so they are 0.
	/// </summary>
	public static int team0MaxTicketCountMinimum;
	public static int team1MaxTicketCountMinimum;

	public static int team0StartingTicketCountMinimum;
	public static int team1StartingTicketCountMinimum;

	/// <summary>
	/// Minimum respawn delays are 5, half the default of 10.
	/// </summary>
	public static int team0RespawnDelayMinimum = 5;

	public static int team1RespawnDelayMinimum = 5;

	public static int team0TankRespawnDelayMinimum = 5;

	public static int team1TankRespawnDelayMinimum = 5;
}
