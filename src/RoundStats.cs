/*
 * Gathers one round's statistics and, at its end, adds them to persistent totals, analytics,
 * events, achievements and the leaderboard. Callers use init when the round starts, logEvent
 * during play, and finalize when it ends. finalize reads the live score, accumulates counters into
 * PlayerPrefs, then parseEvents runs the score, destruction, clear and item checks. Only POP
 * events are also kept in a list, so same-color streaks are detected as they happen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RoundStats
{
	/// <summary>
	/// One logged pop, kept in pops for the same-color streak check.
	/// </summary>
	private struct RoundEvent
	{
		public RoundEventType type;
		public BubbleColor color;
		public int amount;
		
		public override string ToString ()
		{
			return "type: " + type + 
				"\tcolor: " + color + 
				"\tamount: " + amount;
		}
	}
	
	public enum RoundEventType
	{
		SPAWN,
		POP,
		UNCONNECTED,
		CLEAR,
		JOKER_BURST_ITEM,
		DESTROY_ALL_ITEM,
		CIRCLE_TURENED_YELLOW
	}
	
	private float startTime;
	private float endTime;
	/// <summary>
	/// Filled from ScoreHandler by finalize or by the legacy constructor; zero before that.
	/// </summary>
	private long score;
	/// <summary>
	/// Guards finalize so totals, events and achievements are applied once per instance.
	/// </summary>
	private bool hasFinalized;
	
	/// <summary>
	/// Sum of POP and UNCONNECTED amounts; the four color counters below split the same amounts by
	/// color.
	/// </summary>
	private int destructionCount = 0;
	private int blockDestructionCount = 0;
	private int blueDestructionCount = 0;
	private int whiteDestructionCount = 0;
	private int orangeDestructionCount = 0;
	private int violetDestructionCount = 0;
	private int clearCount = 0;
	private int jokerBurstItemCount = 0;
	private int clearAllItemCount = 0;
	
	/// <summary>
	/// Once a CIRCLE_TURENED_YELLOW event is logged, logEvent no longer awards the yellow-circle
	/// achievement.
	/// </summary>
	private bool circleTurnedYellow = false;
	
	// Save events for special achievements
	private List<RoundEvent> pops = new List<RoundEvent>();
	
	public RoundStats ()
	{
		
	}
	
	// For previously played games without analytics
	public RoundStats (long _score, float _duration)
	{
		// Ending the span now and backdating the start makes getDuration return _duration.
		this.score = _score;
		this.endTime = Time.time;
		this.startTime = Time.time - _duration;
	}
	
	public void init ()
	{
		this.startTime = Time.time;
	}
	
	public void finalize ()
	{
		Debug.Log("finalize");
		// The log line runs on every call, and only the first call gets past this guard.
		if (this.hasFinalized) {
			return;
		}
		
		this.hasFinalized = true;
		// Score and end time must be set before getDuration and parseEvents read them.
		this.score = ScoreHandler.Instance.getScore ();
		this.endTime = Time.time;
		
		// Duration is sent in milliseconds, so a 42.5 s round logs 42500.
		AnalyticsHandler.Instance.logTiming (AnalyticsHandler.CATEGORY_GAME, (long)(getDuration () * 1000), "Played", string.Empty);
		PlayerPrefs.SetFloat ("PlayTimeSinceStart", getDuration () + PlayerPrefs.GetFloat ("PlayTimeSinceStart", 0));
		PlayerPrefs.SetFloat ("PlayTimeTotal", getDuration () + PlayerPrefs.GetFloat ("PlayTimeTotal", 0));
		PlayerPrefs.SetInt ("RoundsPlayed", 1 + PlayerPrefs.GetInt ("RoundsPlayed", 0));
		PlayerPrefs.SetInt ("BubblePopCount", destructionCount + PlayerPrefs.GetInt ("BubblePopCount", 0));


		EventHandler.incrementEvent ("EVENT_ROUNDS_PLAYED_ID", 1);
		EventHandler.incrementEvent ("EVENT_PLAYED_TIME_ID", (int) getDuration ());
		EventHandler.incrementEvent ("EVENT_SCORE_ID", (uint) getScore ());
				
		parseEvents ();
		AchievementHandler.Instance.checkAchievementsCurrentRound (this);
		// Achievements are checked before this round's color counts are added to the stored
		// totals.
		saveColorDestructionCount ();
	}
	
	private void saveColorDestructionCount ()
	{
		PlayerPrefs.SetInt ("BluePopCount", this.blueDestructionCount + PlayerPrefs.GetInt ("BluePopCount", 0));
		PlayerPrefs.SetInt ("WhitePopCount", this.whiteDestructionCount + PlayerPrefs.GetInt ("WhitePopCount", 0));
		PlayerPrefs.SetInt ("OrangePopCount", this.orangeDestructionCount + PlayerPrefs.GetInt ("OrangePopCount", 0));
		PlayerPrefs.SetInt ("VioletPopCount", this.violetDestructionCount + PlayerPrefs.GetInt ("VioletPopCount", 0));
	}
	
	public long getScore ()
	{
		return this.score;
	}
	
	/// <summary>
	/// Meaningful only once endTime is set by finalize or the legacy constructor.
	/// </summary>
	public float getDuration ()
	{
		return this.endTime - this.startTime;
	}
	
	/// <summary>
	/// color defaults to auto and amount to 1, so a bare logEvent(type) counts one occurrence with
	/// color auto.
	/// </summary>
	public void logEvent (RoundEventType type, BubbleColor color = BubbleColor.auto, int amount = 1)
	{
		// Both popped and unconnected destructions feed the counters; amount is added as is, so
		// one event can count many bubbles.
		if (type == RoundEventType.POP || type == RoundEventType.UNCONNECTED) {
			this.destructionCount += amount;
			addColorDestructionCount (color, amount);
			
			// Checks the live score, not this.score, which stays zero until finalize.
			if (ScoreHandler.Instance.getScore () >= 50000 && !this.circleTurnedYellow) {
				AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_CIRCLE_YELLOW_ID", true);
			}
		}
		
		// Block pops count 1 per event regardless of amount; the chain is keyed on type, so at
		// most one of these counters moves per call.
		if(type == RoundEventType.POP && color == BubbleColor.block) {
			this.blockDestructionCount++;
		} else if (type == RoundEventType.CLEAR) {
			clearCount++;
		} else if (type == RoundEventType.JOKER_BURST_ITEM) {
			jokerBurstItemCount++;
		} else if (type == RoundEventType.DESTROY_ALL_ITEM) {
			clearAllItemCount++;
		} else if (type == RoundEventType.CIRCLE_TURENED_YELLOW) {
			circleTurnedYellow = true;
		}
		
		// Only POP events are stored, and each new one triggers the streak check at once.
		if (type == RoundEventType.POP) {
			RoundEvent ev = new RoundEvent();
			ev.type = type;
			ev.color = color;
			ev.amount = amount;
			this.pops.Add (ev);
			
			checkMultipleDestructionsOfSameColor ();			
		}
	}
	
	/// <summary>
	/// Colors other than the four named, such as block or auto, add nothing here.
	/// </summary>
	private void addColorDestructionCount (BubbleColor color, int amount)
	{
		switch (color) {
		case BubbleColor.blue:
			this.blueDestructionCount += amount;
			break;
		case BubbleColor.white:
			this.whiteDestructionCount += amount;
			break;
		case BubbleColor.orange:
			this.orangeDestructionCount += amount;
			break;
		case BubbleColor.violet:
			this.violetDestructionCount += amount;
			break;
		}
	}
	
	private void parseEvents ()
	{
		checkScore ();
		checkDestructionCount ();
		checkClearCount ();
		checkItemCount ();
	}
	
	/// <summary>
	/// Walks back from the newest pop, counting consecutive pops of its color, and the first
	/// different color ends the walk. With pops white then five blues, the count reaches 5 at the
	/// fifth blue and unlocks the blue achievement; each later blue pop in the same run reaches 5
	/// again.
	/// </summary>
	private void checkMultipleDestructionsOfSameColor ()
	{
		
		RoundEvent last = pops [pops.Count - 1];
		
		int count = 1;
		BubbleColor lastColor = last.color;
		
		for (int i = pops.Count - 2; i >= 0; i--) {
			RoundEvent currEv = pops [i];
			
			if (currEv.type != RoundEventType.POP) {
				continue;
			}
			
			if (this.pops [i].color != lastColor) {
				return;
			} else {
				count++;
				if (count == 5) {
					unlockMultipleDestructionOfSameColorACH (lastColor);
				}
			}
		}
		
	}
	
	private void unlockMultipleDestructionOfSameColorACH (BubbleColor color)
	{
		switch (color) {
		case BubbleColor.blue:
			AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_BUBBLES_POPPED_BLUE_ID", true);
			break;
		case BubbleColor.white:
			AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_BUBBLES_POPPED_WHITE_ID", true);
			break;
		case BubbleColor.orange:
			AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_BUBBLES_POPPED_ORANGE_ID", true);
			break;
		case BubbleColor.violet:
			AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_BUBBLES_POPPED_VIOLET_ID", true);
			break;
		}
	}
	
	/// <summary>
	/// Thresholds are strict: exactly 10000 does not unlock the first one.
	/// </summary>
	private void checkScore ()
	{
		if (this.score > 10000) {
			AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_10K_ID", true);
		}
		if (this.score > 100000) {
			AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_100K_ID", true);
		}
		if (this.score > 1000000) {
			AchievementHandler.Instance.addAchievement ("ACHIEVEMENT_1M_ID", true);
		}
		
		LeaderBoardHandler.Instance.reportScore (this.score);
		
		// PlayerPrefs stores only int, float and string, so long totals are kept as decimal
		// strings and parsed with Convert.ToInt64.
		PlayerPrefs.SetString ("ScoreSum", Convert.ToString (this.score + Convert.ToInt64 (PlayerPrefs.GetString ("ScoreSum", "0"))));
		
		if (getHighScore () < this.score) {
			PlayerPrefs.SetString ("HighScore", Convert.ToString (this.score));
		}
		
		// Stores the highest 10000-point step reached and only ever raises it: a score of 34567
		// gives 3.
		if (PlayerPrefs.GetInt ("sharePopUpShowedLastScore", 0) < (this.score / 10000)) {
			PlayerPrefs.SetInt ("sharePopUpShowedLastScore", (int)(this.score / 10000));
		}
	}
	
	/// <summary>
	/// Adds the round's destructions to the stored counter and reports per-round progress; some
	/// values are scaled, e.g. 125 destructions report 12 for the first ID and 25 blue pops report
	/// 5 for the five-times ID.
	/// </summary>
	private void checkDestructionCount ()
	{
		PlayerPrefs.SetInt ("DestructionCounter", PlayerPrefs.GetInt ("DestructionCounter", 0) + this.destructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_10_BUBBLES_ID", this.destructionCount / 10);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_100_BUBBLES_ID", this.destructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_100_BUBBLES_1_ID", this.destructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_1_ID", this.blueDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_1_2_ID", this.blueDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_5_TIMES_50_BUBBLES_WITH_1_ID", this.blueDestructionCount / 5);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_2_ID", this.whiteDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_2_2_ID", this.whiteDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_5_TIMES_50_BUBBLES_WITH_2_ID", this.whiteDestructionCount / 5);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_3_ID", this.orangeDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_3_2_ID", this.orangeDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_5_TIMES_50_BUBBLES_WITH_3_ID", this.orangeDestructionCount / 5);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_4_ID", this.violetDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_50_BUBBLES_WITH_4_2_ID", this.violetDestructionCount);
		AchievementHandler.Instance.reportProgressAfterRound ("ACHIEVEMENT_DESTROY_5_TIMES_50_BUBBLES_WITH_4_ID", this.violetDestructionCount / 5);
		EventHandler.incrementEvent ("EVENT_DESTROYED_BUBBLES_ID", this.destructionCount);

		EventHandler.incrementEvent ("EVENT_DESTROYED_BLOCK_BUBBLES_ID", this.blockDestructionCount);
	}
	
	private void checkClearCount ()
	{
		PlayerPrefs.SetInt ("ClearCounter", PlayerPrefs.GetInt ("ClearCounter", 0) + this.clearCount);
		
		EventHandler.incrementEvent ("EVENT_CLEAR_USED_ID", this.clearCount);
	}
	
	private void checkItemCount ()
	{
		PlayerPrefs.SetInt ("jokerBurstItem", PlayerPrefs.GetInt ("jokerBurstItem", 0) + this.jokerBurstItemCount);
		PlayerPrefs.SetInt ("clearAllItem", PlayerPrefs.GetInt ("clearAllItem", 0) + this.clearAllItemCount);
		EventHandler.incrementEvent ("EVENT_JOKER_BURST_USED_ID", this.jokerBurstItemCount);
		EventHandler.incrementEvent ("EVENT_DESTROY_ALL_USED_ID", this.clearAllItemCount);
	}
	
	/// <summary>
	/// Reads the stored decimal string, defaulting to "0" when no high score has been saved.
	/// </summary>
	public long getHighScore ()
	{
		return Convert.ToInt64 (PlayerPrefs.GetString ("HighScore", "0"));
	}
}
