using System.Linq;
using UnityEngine;
using Xunit;

// The scripts keep the match in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	// A fresh match in the example host's fight scene, by default past the 2-second opening.
	private static fighterControls Fight(float seconds = 2.1f)
	{
		// Round and wins live in statics that survive LoadLevel, so without this reset one test's
		// score would carry into the next; timeScale goes back to 1 because Engine.Frame
		// multiplies each step by it.
		fighterControls.round = 1;
		fighterControls.fighterWins = 0;
		fighterControls.enemyWins = 0;
		Time.timeScale = 1;
		Host.Start("main");
		Host.Wait(seconds);
		// Drops the opening's sounds and the "main" load that Host.Start recorded, so assertions
		// see only what follows.
		Engine.played.Clear();
		Engine.loaded.Clear();
		return (fighterControls)Body("fighter").GetComponent(typeof(fighterControls));
	}

	// Empties a bar, or none, and lets the round end (the timer ends it unless the fighter fell),
	// then waits out the 3-second pause and the next round's opening.
	private static void EndRound(string bar)
	{
		// The short wait lets the script see the emptied bar; with no knock-out the long wait runs
		// the timer out, and the last wait spans the pause and the next round's opening.
		if (bar != null)
			Body(bar).localScale = new Vector3(0, 1, 1);
		Host.Wait(0.1f);
		if (!fighterControls.ko)
			Host.Wait(59.4f);
		Host.Wait(5.3f);
	}

	private static Transform Body(string name)
	{
		// Throws when the current scene lacks the name, since Find returns null.
		return GameObject.Find(name).transform;
	}

	private static bool Shows(string kind, string text)
	{
		// Sees only what the latest OnGUI drew, because Frame clears drawn before calling OnGUI.
		return Engine.drawn.Exists(d => d.kind == kind && d.text == text);
	}

	[Fact]
	public void HowToPlayFillsTheScreenAndEscapeLoadsTheMenu()
	{
		Host.Start("controls");
		Host.Wait(0.1f);
		// Single requires the controls screen to draw exactly one item.
		var label = Engine.drawn.Single();
		Assert.Equal(new Rect(0, 0, 1920, 1080), label.rect);
		Assert.Equal(6, label.text.Split('\n').Count(line => line.StartsWith("-")));

		Host.Escape();
		Assert.Equal("menu", Engine.loaded.Last());
		// Build leaves "menu" empty, so the scene is empty once the level has loaded.
		Assert.Empty(Engine.scene);
	}

	[Fact]
	public void OpeningShowsTheRoundIgnoresSwipesAndLaysOutTheButtons()
	{
		fighterControls fighter = Fight(0.1f);
		Assert.True(Shows("box", "Round 1") && Shows("box", "60"));
		// These rects are 0.8 and 0.2 of the 1920 width, and 1/6, 1/3 and 0.2 of the 1080 height.
		Assert.Equal("1536,180 384x216", fighter.punchButtonPos.ToString());
		Assert.Equal("1536,360 384x216", fighter.kickButtonPos.ToString());
		Host.Swipe("right", 150);
		Assert.False(fighter.isWFPressed);

		// By 3.6 s into the match the round banner is gone and the timer shows 58.
		Host.Wait(3.5f);
		Assert.False(Shows("box", "Round 1"));
		Assert.True(Shows("box", "58"));
	}

	[Fact]
	public void SwipesReadOverEightyPixelsVerticalFirst()
	{
		fighterControls fighter = Fight();
		Vector2 centre = new Vector2(960, 540);
		// From the centre: 80 pixels up or right read as nothing, 81 right reads "right", 81 left
		// "left", 81 down "down", and 100 right plus 100 up reads "up", so the vertical move wins.
		string[] read = new[] { new Vector2(960, 620), new Vector2(1040, 540), new Vector2(1041, 540), new Vector2(879, 540),
		                        new Vector2(960, 459), new Vector2(1060, 640) }
			.Select(end => { Host.Touches(centre, end); return fighter.touch; }).ToArray();
		Assert.Equal(new[] { "", "", "right", "left", "down", "up" }, read);
	}

	[Fact]
	public void WalkingStopsAtTheEnemyTheScreenEdgeAndASwipeBack()
	{
		fighterControls fighter = Fight();
		Host.Swipe("right", 150);
		Host.Wait(5);
		// After walking right, the gap to the enemy ends between 1.9 and 2 units.
		Assert.InRange(Body("enemy").position.x - Body("fighter").position.x, 1.9f, 2f);

		Host.Swipe("left", 150);
		float x = Body("fighter").position.x;
		Host.Wait(1);
		// A left swipe while walking forward stops the fighter; a second one walks it back toward
		// the left edge.
		Assert.Equal(x, Body("fighter").position.x);

		Host.Swipe("left", 150);
		Host.Wait(10);
		Assert.InRange(Body("fighter").position.x, fighter.screenLeftPoint + 0.45f, fighter.screenLeftPoint + 0.5f);
	}

	[Fact]
	public void DownSitsAndStopsUpStandsAndJumps()
	{
		fighterControls fighter = Fight();
		Host.Swipe("right", 150);
		Host.Swipe("down", 150);
		// The right swipe starts a walk, so an unchanged x over the next second shows the down
		// swipe stopped it.
		float x = Body("fighter").position.x;
		Host.Wait(1);
		Assert.Equal(x, Body("fighter").position.x);
		Assert.True(fighter.isSitting && !fighter.isWFPressed);
		Assert.Equal("sitting", fighter.CurrentStateOfFighter());

		Host.Swipe("up", 150);
		Assert.True(fighter.isStanding && fighter.isJumping);
		Assert.Equal("jumping", fighter.CurrentStateOfFighter());
	}

	[Fact]
	public void StandingBlowsInRangeHurtAfterTheirDelayAndLockTheButtons()
	{
		fighterControls fighter = Fight();
		Transform bar = Body("enemyHP");
		// Three units from the enemy at x 2, in range; the next test's 3.1 units misses.
		Body("fighter").position = new Vector3(-1, -2, 0);
		Host.Tap("punchButton");
		// With the tap's frame this is 0.08 s after the tap and the bar is still full; by 0.18 s
		// it has lost 0.03, its x has moved right from 4.5 to 4.575 and the enemy has been pushed
		// from 2 to 2.2.
		Host.Wait(0.06f);
		Assert.Equal(1, bar.localScale.x);
		Host.Wait(0.1f);
		Assert.Equal(0.97, bar.localScale.x, 3);
		Assert.Equal(4.575, bar.position.x, 3);
		Assert.Equal(2.2, Body("enemy").position.x, 3);
		Assert.Equal(new[] { "punch" }, Engine.played);

		// Tapped during the punch, the kick is refused; tapped 0.34 s later it lands between 0.2
		// and 0.4 s afterwards, costing 0.05 more and pushing the enemy to 2.4.
		Host.Tap("kickButton");
		Assert.False(fighter.isKickPressed);
		Host.Wait(0.34f);
		Host.Tap("kickButton");
		Host.Wait(0.2f);
		Assert.Equal(0.97, bar.localScale.x, 3);
		Host.Wait(0.2f);
		Assert.Equal(0.92, bar.localScale.x, 3);
		Assert.Equal(2.4, Body("enemy").position.x, 3);

		Host.Wait(0.3f);
		Host.Tap("punchButton");
		Assert.False(fighter.isPunchPressed);
	}

	[Fact]
	public void StandingBlowsMissOutOfRangeWaitOnEnemyBlowsAndSpareADuckingEnemy()
	{
		fighterControls fighter = Fight();
		// At 3.1 units from the enemy the punch still plays its state but hurts nothing and makes
		// no sound.
		Body("fighter").position = new Vector3(-1.1f, -2, 0);
		Host.Tap("punchButton");
		Host.Wait(0.3f);
		Assert.Equal("punching", fighter.CurrentStateOfFighter());
		Assert.Empty(Engine.played);

		// With the enemy held in its kicking state, a kick tapped 0.5 s later is still pending
		// after another 0.5 s.
		fighter.enemyAnim.state = "Base Layer.enemyKicking";
		Host.Wait(0.5f);
		Host.Tap("kickButton");
		Host.Wait(0.5f);
		Assert.True(fighter.isKickPressed);

		// Once the enemy ducks, the standing kick leaves the bar full and makes no sound.
		fighter.enemyAnim.SetBool("isDownPressed", true);
		Host.Wait(0.5f);
		Assert.Equal("kicking", fighter.CurrentStateOfFighter());
		Assert.Equal(1, Body("enemyHP").localScale.x);
		Assert.Empty(Engine.played);
	}

	[Fact]
	public void CrouchingBlowsHurtAtOnceAsSittingOrLowHits()
	{
		fighterControls fighter = Fight();
		Transform bar = Body("enemyHP");
		Body("fighter").position = new Vector3(-1, -2, 0);
		Host.Swipe("down", 150);
		fighter.enemyAnim.SetBool("isDownPressed", true);
		Host.Tap("punchButton");
		// A crouching punch costs 0.03 within one frame of the tap and puts the enemy in
		// enemySittingHit.
		Host.Wait(0.02f);
		Assert.Equal(0.97, bar.localScale.x, 3);
		Host.Wait(0.12f);
		Assert.Equal("enemySittingHit", fighter.CurrentStateOfEnemy());

		// Setting false does not change the Animator's state; the standing enemy's next blow, a
		// crouching kick, costs 0.05 at once and shows isEnemyLowHit.
		fighter.enemyAnim.SetBool("isDownPressed", false);
		Host.Wait(0.4f);
		Host.Tap("kickButton");
		Host.Wait(0.02f);
		Assert.Equal(0.92, bar.localScale.x, 3);
		Host.Wait(0.32f);
		Assert.Equal("isEnemyLowHit", fighter.CurrentStateOfEnemy());

		// Against a jumping enemy three units away the low punch lands no damage, and against an
		// enemy low kick the kick is left pending; the bar stays at 0.92.
		fighter.enemyAnim.state = "Base Layer.enemyJumping";
		Body("fighter").position = new Vector3(Body("enemy").position.x - 3, -2, 0);
		Host.Wait(0.7f);
		Host.Tap("punchButton");
		Host.Wait(0.2f);
		Assert.Equal("low_punching", fighter.CurrentStateOfFighter());
		fighter.enemyAnim.state = "Base Layer.enemy_low_kicking";
		Host.Wait(0.4f);
		Host.Tap("kickButton");
		Host.Wait(0.4f);
		Assert.True(fighter.isKickPressed);
		Assert.Equal(0.92, bar.localScale.x, 3);
	}

	[Fact]
	public void TimerEndsTheRoundAndTheNextKeepsTheScore()
	{
		Fight();
		Body("enemyHP").localScale = new Vector3(0, 1, 1);
		// With the enemy bar empty the round is a knock-out and the timer shows 0 by this time;
		// the next round loads between 2.6 and 2.9 s later, keeping the fighter's win, whose tick
		// moves to x -2.
		Host.Wait(59.2f);
		Assert.True(fighterControls.ko && Shows("box", "0"));
		Host.Wait(2.6f);
		Assert.Empty(Engine.loaded);
		Host.Wait(0.3f);
		Assert.True(Engine.loaded.Single() == "main" && Shows("box", "Round 2"));
		Assert.Equal(1, fighterControls.fighterWins);
		Assert.Equal(-2, Body("tick1").position.x);
	}

	[Fact]
	public void KnockOutsClampTheBarAndCountTheWinOnce()
	{
		fighterControls fighter = Fight();
		// A bar below zero is set back to 0, and over 50 frames the enemy's win is counted once,
		// with tick3 moved to (2, 4.6).
		Body("fighterHP").localScale = new Vector3(-0.02f, 1, 1);
		Host.Wait(1);
		Assert.Equal(0, Body("fighterHP").localScale.x);
		Assert.True(fighter.anim.GetBool("isDead") && fighter.enemyAnim.GetBool("isWon"));
		Assert.Equal(1, fighterControls.enemyWins);
		Assert.Equal(new Vector3(2, 4.6f, 0), Body("tick3").position);

		// Fight resets the statics, so the fighter's win here is again exactly one.
		Fight();
		Body("enemyHP").localScale = new Vector3(0, 1, 1);
		Host.Wait(1);
		Assert.Equal(1, fighterControls.fighterWins);
		Assert.Equal(new Vector3(-2, 4.6f, 0), Body("tick1").position);
	}

	[Fact]
	public void TwoWinsShowTheWinnerAndMenuLoadsTheMenu()
	{
		Fight();
		// The first round ends with the enemy bar empty; emptying it again in round two gives the
		// fighter its second win.
		EndRound("enemyHP");
		Body("enemyHP").localScale = new Vector3(0, 1, 1);
		Host.Wait(59.5f);
		Assert.True(Shows("box", "Human wins!!!") && Shows("button", "Rematch"));
		Host.Tap("Menu");
		Assert.Equal("menu", Engine.loaded.Last());
	}

	[Fact]
	public void PauseFreezesTheTimerAndDelaysUntilResumeAndAbandonLoadsTheMenu()
	{
		fighterControls fighter = Fight();
		Host.Tap("punchButton");
		// After the tap and the pause, five seconds pass with the timer held at 59 and the punch's
		// delay not yet over; both go on only after Resume.
		Host.Escape();
		Host.Wait(5);
		Assert.True(Shows("box", "59") && Shows("button", "Resume"));
		Assert.False(fighter.isDelayOver);

		Host.Tap("Resume");
		Host.Wait(1);
		Assert.True(fighter.isDelayOver && Shows("box", "58"));

		Host.Escape();
		Host.Tap("Abandon");
		Assert.Equal("menu", Engine.loaded.Last());
	}

	[Fact]
	public void StateNamesCoverTheListedStatesOnly()
	{
		fighterControls fighter = Fight();
		foreach (string name in "standing sitting jumping punching kicking low_punching low_kicking walking_forward walking_backward hit lowHit sittingHit dead".Split(' '))
		{
			fighter.anim.state = "Base Layer." + name;
			// Each fighter state maps back to its own name, except dead, which maps to an empty
			// string.
			Assert.Equal(name == "dead" ? "" : name, fighter.CurrentStateOfFighter());
		}
		foreach (string name in ("enemyStanding enemySitting enemyJumping enemyPunching enemyKicking enemy_low_punching enemy_low_kicking "
			+ "enemy_walking_forward enemy_walking_backward isEnemyHit isEnemyLowHit enemySittingHit won").Split(' '))
		{
			fighter.enemyAnim.state = "Base Layer." + name;
			// The enemy's names work the same way, with won mapping to an empty string.
			Assert.Equal(name == "won" ? "" : name, fighter.CurrentStateOfEnemy());
		}
	}

	[Fact]
	public void ThirdKnockOutWithoutATwoWinSideIsADraw()
	{
		Fight();
		// The first round ends on the timer with neither bar empty and the second with the enemy's
		// bar empty; the third, with the fighter's bar empty, ends the match as a draw.
		EndRound(null);
		EndRound("enemyHP");
		Body("fighterHP").localScale = new Vector3(0, 1, 1);
		Host.Wait(5);
		Assert.True(Shows("box", "Draw!!!") && Shows("button", "Rematch") && Shows("button", "Menu"));
		// Only the two round changes loaded a level; the draw screen itself loads none.
		Assert.Equal(new[] { "main", "main" }, Engine.loaded);
	}

	[Fact]
	public void RematchOpensAtRoundOneWithNoWins()
	{
		Fight();
		// Two knock-outs of the fighter give the enemy two wins and the "Computer wins!!!" screen.
		EndRound("fighterHP");
		Body("fighterHP").localScale = new Vector3(0, 1, 1);
		Host.Wait(0.1f);
		Assert.True(Shows("box", "Computer wins!!!"));
		Host.Tap("Rematch");
		Host.Wait(0.1f);
		Assert.True(Shows("box", "Round 1"));
		// Rematch starts round 1 again with both win counts at zero.
		Assert.Equal(0, fighterControls.fighterWins + fighterControls.enemyWins);
	}

	[Fact]
	public void EnemyDeathSoundPlaysOnceWhenTheBarPassesZero()
	{
		Fight();
		Body("fighter").position = new Vector3(-1, -2, 0);
		// At 0.04 the kick's 0.05 takes the bar past zero, and over 50 frames the death sound is
		// recorded once, right after the kick.
		Body("enemyHP").localScale = new Vector3(0.04f, 1, 1);
		Host.Tap("kickButton");
		Host.Wait(1);
		Assert.Equal(new[] { "kick", "dead" }, Engine.played);
	}
}
