/*
 * Runs the player's side of a touch-controlled fighting round. Update reads swipes from GetTouch
 * and the punch and kick flags that OnGUI sets. It turns them into Animator bools, movement and
 * damage, and damage shrinks the enemy health bar's x scale. Coroutines add timing: a start delay,
 * an attack cooldown, delayed hits and the next-round reload. The static round, win and KO fields
 * outlive each reload of the "main" scene, which is how one match spans several rounds, while
 * every instance field starts fresh on each load.
 */
using UnityEngine;
using System.Collections;

public class fighterControls : MonoBehaviour
{
	/// <summary>
	/// Screen edges in world units, set in Start from the main camera; Update uses the left and
	/// right edges to keep the fighter on screen.
	/// </summary>
	public float screenLeftPoint;
	public float screenRightPoint;
	public float screenTopPoint;
	public float screenBotPoint;

	/// <summary>
	/// Every GUI rect starts empty and is replaced in Start from the current screen size, so these
	/// inspector values do not survive Start.
	/// </summary>
	public Rect punchButtonPos = new Rect(0, 0, 0, 0);
	public Rect kickButtonPos = new Rect(0, 0, 0, 0);

	public Rect timerPos = new Rect(0, 0, 0, 0);
	public Rect winnerPos = new Rect(0, 0, 0, 0);

	public Rect resumeButtonPos = new Rect(0, 0, 0, 0);
	public Rect rematchButtonPos = new Rect(0, 0, 0, 0);
	public Rect quitButtonPos = new Rect(0, 0, 0, 0);
	

	//private for swipe

	private Vector2 fp; //first position

	/// <summary>
	/// fp and lp persist between GetTouch calls because a swipe spans several frames: Began sets
	/// both, Moved updates lp, and Ended compares them.
	/// </summary>
	private Vector2 lp; //last position



	/// <summary>
	/// Holds the result of the last GetTouch call: "up", "down", "left", "right" or empty.
	/// </summary>
	public string touch = string.Empty;

	public Animator anim;
	public Animator enemyAnim;

	/// <summary>
	/// Down and up swipes set isStanding and isSitting as a pair; standing attacks and walking need
	/// isStanding, and low attacks need isSitting.
	/// </summary>
	public bool isStanding = true;
	public bool isSitting;
	public bool isJumping;

	/// <summary>
	/// OnGUI sets the attack flags and Update consumes them. A flag that Update does not clear
	/// stays set and is tried again on later frames.
	/// </summary>
	public bool isPunchPressed;
	public bool isKickPressed;
	public bool isWFPressed;
	public bool isWBPressed;
	public bool flag;

	/// <summary>
	/// Set when the enemy is 2 units or less to the right; it stops forward walking but not
	/// backward walking.
	/// </summary>
	public bool bodyBlock;

	/// <summary>
	/// Gate for the attack buttons: a press clears it, and Delay restores it after 0.5 s for a
	/// punch or 1 s for a kick.
	/// </summary>
	public bool isDelayOver = true;

	/// <summary>
	/// Stays false for the first 2 s after each scene load, so the timer, input and clamping in
	/// Update wait, and OnGUI shows the round banner meanwhile.
	/// </summary>
	public bool isStartDelayOver;

	/// <summary>
	/// Static, so one value is shared by all instances and across scene loads; Start clears it, and
	/// Update sets it when the timer runs out or the fighter's bar empties.
	/// </summary>
	[System.NonSerialized]
	public static bool ko = false;


	public bool hide;
	public bool paused;

	public Texture punchButton;
	public Texture kickButton;


	public GUISkin skin;

	/// <summary>
	/// The timer counts down in seconds of scaled time; seconds is its value truncated toward zero.
	/// For example, 0.9 gives 0, which ends the round one second before timer itself reaches 0.
	/// </summary>
	public float timer  = 60;
	public int seconds  = 60;

	public Transform enemy;

	/// <summary>
	/// Both range flags come from the signed distance enemy.x minus this.x: at most 3 for a punch,
	/// at most 4 for a kick. At a distance of 3.5, only the kick is in range.
	/// </summary>
	public bool isPunchInRange;
	public bool isKickInRange;

	public string state = string.Empty;

	/// <summary>
	/// Together with the enemy bar reaching 0, this makes the death sound play only once per scene.
	/// </summary>
	public int count;

	/// <summary>
	/// Health is held in the bars' x localScale. Damage subtracts from it and shifts the bar right
	/// by 2.5 times the amount lost: 0.075 for a punch, 0.125 for a kick.
	/// </summary>
	public Transform enemyHP;
	public Transform enemyDummyHP;
	public Transform fighterHP;

	/// <summary>
	/// Damage in bar-scale units: an enemy bar at 0.05 drops to 0.02 after a punch and to 0 after a
	/// kick.
	/// </summary>
	private float punchDmg = 0.03f;
	private float kickDmg = 0.05f;

	public string winner = string.Empty;

	public AudioClip punch;
	public AudioClip kick;
	public AudioClip dead;

	/// <summary>
	/// Static, so it keeps its value when NextRound reloads the scene. It runs from 1 to 4, where 4
	/// means three rounds ended with neither side reaching two wins.
	/// </summary>
	[System.NonSerialized]
	public static int round = 1;
	
	/// <summary>
	/// Instance field, so it is true again after every reload; it lets Update advance the round
	/// only once per scene.
	/// </summary>
	public bool roundFlag = true;

	/// <summary>
	/// Win tallies for the match; the first side to reach 2 wins it. Only Rematch resets them to 0.
	/// </summary>
	[System.NonSerialized]
	public static int fighterWins = 0;

	[System.NonSerialized]
	public static int enemyWins = 0;

	/// <summary>
	/// Lets only one win be credited per scene. The fighter's bar is checked first, so if both bars
	/// are empty in the same frame, the enemy gets the win.
	/// </summary>
	public bool winFlag = true;

	/// <summary>
	/// Clears the KO state left over from the previous round, starts the 2 s opening delay, and
	/// lays out the GUI in pixels. On a 1000x600 screen the punch button is (800,100,200,120) and
	/// the kick button is (800,200,200,120). The enemy field must already be assigned, or the
	/// enemyAnim lookup fails.
	/// </summary>
	public virtual void Start ()
	{
		isStartDelayOver = false;

		StartCoroutine(StartDelay(2f));

		ko = false;
		screenLeftPoint = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).x;
		screenRightPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x;
		screenBotPoint = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).y;
		screenTopPoint = Camera.main.ScreenToWorldPoint(new Vector3(0f, Screen.height, 0f)).y;

		punchButtonPos = new Rect(Screen.width - Screen.width / 5, 
		                          Screen.height - Screen.height / 1.2f, 
		                          Screen.width / 5,
		                          Screen.height / 5);

		kickButtonPos = new Rect(Screen.width - Screen.width / 5,
		                         Screen.height - Screen.height / 1.5f,
		                         Screen.width / 5,
		                         Screen.height / 5);

		// With integer division on a 1000x600 screen, resume and rematch are at (168,0,333,200)
		// and quit is at (500,0,333,200).
		timerPos = new Rect(Screen.width / 2 - Screen.width / 8, Screen.height / 20, Screen.width / 4, Screen.height / 4);
		winnerPos = new Rect(Screen.width / 2 - Screen.width / 8, Screen.height / 2 - Screen.height / 8, Screen.width / 4, Screen.height / 4);

		resumeButtonPos = new Rect(Screen.width / 2 - Screen.width / 6 * 2, Screen.height / 2 - Screen.height / 6 * 3, Screen.width / 3, Screen.height / 3);
		rematchButtonPos = resumeButtonPos;
		quitButtonPos = new Rect(Screen.width / 2, Screen.height / 2 - Screen.height / 6 * 3, Screen.width / 3, Screen.height / 3);


		anim = (Animator)GetComponent(typeof(Animator));
		enemyAnim = (Animator)enemy.GetComponent(typeof(Animator));

	}
	
	/// <summary>
	/// Each frame, Update first settles round and win bookkeeping. That part runs even during the
	/// opening delay. After the delay it handles the timer, KO, screen clamping, range checks and,
	/// while not KO, the swipe and attack input.
	/// </summary>
	public virtual void Update ()
	{
		// NextRound waits 3 s before reloading. ko stays true during that wait, so input stays off
		// and the KO branch in OnGUI is drawn.
		if (roundFlag && ko && fighterWins < 2 && enemyWins < 2 && round < 4)
		{
			// round is raised before the reload, so the new scene's "Round N" box shows the next
			// number; after the third KO without a 2-win side it reaches 4, the draw case in
			// OnGUI, and no fourth round is loaded.
			round += 1;
			roundFlag = false;
			if (round < 4)
				StartCoroutine(NextRound(3));
		}

		// The bars are checked every frame, but winFlag makes each scene count at most one win.
		if(winFlag)
		{
			if (fighterHP.transform.localScale.x <= 0)
			{
				enemyWins += 1;

				winFlag = false;
			}
		}

		if(winFlag)
		{
			if (enemyHP.transform.localScale.x <= 0)
			{
				fighterWins += 1;

				winFlag = false;
			}
		}

		// The win ticks are placed by GameObject name every frame. Objects named tick1 to tick4
		// must exist in the scene, because GameObject.Find returns null for a missing name.
		if (fighterWins == 1) 
		{
			GameObject.Find("tick1").transform.position = new Vector3 (-2, 4.6f, GameObject.Find("tick1").transform.position.z);
		}

		if (fighterWins == 2) 
		{
			GameObject.Find("tick2").transform.position = new Vector3 (-2.6f, 4.6f, GameObject.Find("tick2").transform.position.z);
		}

		if (enemyWins == 1) 
		{
			GameObject.Find("tick3").transform.position = new Vector3 (2, 4.6f, GameObject.Find("tick3").transform.position.z);
		}

		if (enemyWins == 2) 
		{
			GameObject.Find("tick4").transform.position = new Vector3 (2.6f, 4.6f, GameObject.Find("tick4").transform.position.z);
		}

		if (isStartDelayOver)
		{
			// Pausing only sets the flag here; OnGUI then sets Time.timeScale to 0. That stops the
			// timer, because deltaTime becomes 0, and it holds every WaitForSeconds coroutine.
			if (Input.GetKey(KeyCode.Escape))
				paused = true;

			if (!ko)
			{
				timer -= Time.deltaTime;
				seconds = (int)timer;
			}

			if (seconds <= 0) ko = true;

			// A bar at or below 0 and count together play the death sound once per scene; count is
			// never reset except by reload.
			if (enemyHP.transform.localScale.x <= 0 && count == 0)
			{
				audio.clip = dead;
				audio.Play();
				count++;
			}

			// The bar is clamped at 0 because damage can push it below 0. The fighter is then
			// given only isDead and the enemy only isWon. This is repeated every frame while the
			// bar is empty.
			if (fighterHP.transform.localScale.x <= 0)
			{
				fighterHP.transform.localScale = new Vector3(0,
				                                             fighterHP.transform.localScale.y,
				                                             fighterHP.transform.localScale.z);

				anim.SetBool("isDownPressed", false);
				anim.SetBool("isUpPressed", false);
				
				anim.SetBool("isPunchPressed", false);
				anim.SetBool("isKickPressed", false);
				
				anim.SetBool("isLPPressed", false);
				anim.SetBool("isLKPressed", false);
				
				anim.SetBool("isWFPressed", false);
				anim.SetBool("isWBPressed", false);
				anim.SetBool("flag", false);
				
				anim.SetBool("isHit", false);
				anim.SetBool("isLowHit", false);
				anim.SetBool("isSittingHit", false);
				
				anim.SetBool("isWon", false);
				anim.SetBool("isDead", true);
				
						
				enemyAnim.SetBool("isDownPressed", false);
				enemyAnim.SetBool("isUpPressed", false);
				
				enemyAnim.SetBool("isPunchPressed", false);
				enemyAnim.SetBool("isKickPressed", false);
				
				enemyAnim.SetBool("isHit", false);
				enemyAnim.SetBool("isLowHit", false);
				
				enemyAnim.SetBool("isLPPressed", false);
				enemyAnim.SetBool("isSittingHit", false);
				
				enemyAnim.SetBool("isWFPressed", false);
				enemyAnim.SetBool("isWBPressed", false);
				enemyAnim.SetBool("isLKPressed", false);
				
				enemyAnim.SetBool("isDead", false);
				enemyAnim.SetBool("isWon", true);
				ko = true;
			}


			// At kickDmg or less at most one kick is left; hit flags are cleared so the enemy's final
			// animation is not a hit reaction.
			if (enemyHP.transform.localScale.x <= kickDmg)
			{
				enemyAnim.SetBool("isHit", false);
				enemyAnim.SetBool("isLowHit", false);
				enemyAnim.SetBool("isSittingHit", false);
			}

			// Keeps the fighter's centre a quarter of its sprite width inside each screen edge.
			// For example, with the left edge at -8.9 and a width of 2, x cannot go below -8.4.
			if (transform.position.x <= screenLeftPoint + transform.renderer.bounds.size.x / 4)
				transform.position = new Vector3(screenLeftPoint + transform.renderer.bounds.size.x / 4,
			                                 transform.position.y, 
			                                 transform.position.z);
	
			if (transform.position.x >= screenRightPoint - transform.renderer.bounds.size.x / 4)
				transform.position = new Vector3(screenRightPoint - transform.renderer.bounds.size.x / 4,
			                                 transform.position.y,
			                                 transform.position.z);
	
	
			// The three distance checks are nested: at 2 or less, the fighter is also in punch and
			// kick range. A negative distance, meaning the enemy is to the left, counts as inside
			// all three.
			if (enemy.position.x - transform.position.x <= 2)
				bodyBlock = true;
			else bodyBlock = false;
			
			if (enemy.position.x - transform.position.x <= 3)
				isPunchInRange = true;
			else isPunchInRange = false;
			
			if (enemy.position.x - transform.position.x <= 4)
				isKickInRange = true;
			else isKickInRange = false;
			

			if (!ko)
			{
				// Walking moves 2 world units per second of scaled time, in the object's local x
				// direction.
				if (isWFPressed && isStanding && (bodyBlock == false))
					transform.Translate(Time.deltaTime * 2, 0, 0);
			
				if (isWBPressed && isStanding)
					transform.Translate(Time.deltaTime * -2, 0, 0);

				touch = GetTouch();

				// A frame with no swipe clears the attack bools. So a punch or kick set true
				// further down, later in the same frame, lasts only until the next frame without a
				// swipe.
				if (touch == string.Empty)
				{
					anim.SetBool("isUpPressed", false);
					anim.SetBool("isPunchPressed", false);
					anim.SetBool("isKickPressed", false);
					anim.SetBool("isLPPressed", false);
					anim.SetBool("isLKPressed", false);
					
					enemyAnim.SetBool("isHit", false);
					enemyAnim.SetBool("isLowHit", false);
					enemyAnim.SetBool("isSittingHit", false);
				}
				
				// A down swipe crouches the fighter and stops walking. An up swipe stands up in
				// this chain and then starts a jump in the block below.
				if (touch == "down") 
				{
					anim.SetBool("isDownPressed", true);
					
					anim.SetBool("isWFPressed", false);
					isSitting = true;
					isStanding = false;
					
					anim.SetBool("isWFPressed", false);
					anim.SetBool("isWBPressed", false);
					isWFPressed = false;
					isWBPressed = false;
				}
				
				else if (touch == "up")
				{
					anim.SetBool("isDownPressed", false);
					isStanding = true;
					isSitting = false;
				}
				
				if (touch == "up")
				{
					anim.SetBool("isUpPressed", true);
					isJumping = true;
					
					anim.SetBool("isWFPressed", false);
					anim.SetBool("isWBPressed", false);
					isWFPressed = false;
					isWBPressed = false;
				}
				
				
				// Standing punch. If the enemy is mid punch or kick, nothing happens and
				// isPunchPressed stays set, so it fires once that animation ends. If the enemy is
				// sitting or jumping, the punch animates but deals no damage. Out of range, it
				// only animates.
				if (isPunchPressed && isStanding)
				{
					if (isPunchInRange)
					{
						state = CurrentStateOfEnemy();
						
						if (state != "enemyPunching" && state != "enemyKicking")
						{
							anim.SetBool("isPunchPressed", true);
							isPunchPressed = false;
							
							anim.SetBool("isWFPressed", false);
							anim.SetBool("isWBPressed", false);
							isWFPressed = false;
							isWBPressed = false;
							
							if (state != "enemySitting" && state != "enemyJumping")
							{
								audio.clip = punch;
								audio.Play();
								
								StartCoroutine(HitReaction(0.1f));
								StartCoroutine(DealPunchDmg(0.1f));
							}
						}
					}
					
					else
					{
						anim.SetBool("isPunchPressed", true);
						isPunchPressed = false;
						
						anim.SetBool("isWFPressed", false);
						anim.SetBool("isWBPressed", false);
						isWFPressed = false;
						isWBPressed = false;
					}
				}
				
				// Same rules as the standing punch, but the hit reaction and damage come after 0.3
				// s instead of 0.1 s.
				if (isKickPressed && isStanding)
				{
					if (isKickInRange)
					{
						state = CurrentStateOfEnemy();
						
						if (state != "enemyPunching" && state != "enemyKicking")
						{
							anim.SetBool("isKickPressed", true);
							isKickPressed = false;
							
							anim.SetBool("isWFPressed", false);
							anim.SetBool("isWBPressed", false);
							isWFPressed = false;
							isWBPressed = false;
							
							if (state != "enemySitting" && state != "enemyJumping")
							{
								audio.clip = kick;
								audio.Play();
								
								StartCoroutine(HitReaction(0.3f));
								StartCoroutine(DealKickDmg(0.3f));
							}
						}
					}
					
					else
					{
						anim.SetBool("isKickPressed", true);
						isKickPressed = false;
						
						anim.SetBool("isWFPressed", false);
						anim.SetBool("isWBPressed", false);
						isWFPressed = false;
						isWBPressed = false;
					}
				}

				
				// Low punch. Unlike the standing attacks, damage is applied at once here, with no
				// delay or animation check. A crouching enemy, read from its isDownPressed bool,
				// gets the sitting hit reaction; otherwise, a non-jumping enemy gets the low hit
				// reaction.
				if (isPunchPressed && isSitting)
				{
					if (isPunchInRange)
					{
						state = CurrentStateOfEnemy();
						
						if (state != "enemy_low_punching" && state != "enemy_low_kicking")
						{
							anim.SetBool("isLPPressed", true);
							isPunchPressed = false;
							
							if (enemyAnim.GetBool("isDownPressed"))
							{
								audio.clip = punch;
								audio.Play();
								
								StartCoroutine(SittingHitReaction(0.1f));
								enemyHP.transform.localScale = new Vector3(enemyHP.transform.localScale.x - (punchDmg),
								                                           enemyHP.transform.localScale.y,
								                                           enemyHP.transform.localScale.z);
								
								enemyHP.transform.position = new Vector3(enemyHP.transform.position.x + 0.075f,
								                                         enemyHP.transform.position.y,
								                                         enemyHP.transform.position.z);
								                                        
							}
							
							else if (state != "enemyJumping")
							{
								audio.clip = punch;
								audio.Play();
								
								StartCoroutine(LowHitReaction(0.1f));
								enemyHP.transform.localScale = new Vector3(enemyHP.transform.localScale.x - (punchDmg),
								                                           enemyHP.transform.localScale.y,
								                                           enemyHP.transform.localScale.z);
								
								enemyHP.transform.position = new Vector3(enemyHP.transform.position.x + 0.075f,
								                                         enemyHP.transform.position.y,
								                                         enemyHP.transform.position.z);
							}
						}
					}
					
					else
					{
						anim.SetBool("isLPPressed", true);
						isPunchPressed = false;
					}
				}
				
				
				// Low kick follows the low punch's rules with kick damage; the sitting reaction
				// waits 0.2 s and the low reaction 0.3 s.
				if (isKickPressed && isSitting)
				{
					if (isKickInRange)
					{
						state = CurrentStateOfEnemy();
						
						if (state != "enemy_low_punching" && state != "enemy_low_kicking")
						{
							anim.SetBool("isLKPressed", true);
							isKickPressed = false;
							
							if (enemyAnim.GetBool("isDownPressed"))
							{
								audio.clip = kick;
								audio.Play();
								
								StartCoroutine(SittingHitReaction(0.2f));
								enemyHP.transform.localScale = new Vector3(enemyHP.transform.localScale.x - (kickDmg),
								                                           enemyHP.transform.localScale.y,
								                                           enemyHP.transform.localScale.z);
								
								enemyHP.transform.position = new Vector3(enemyHP.transform.position.x + 0.125f,
								                                         enemyHP.transform.position.y,
								                                         enemyHP.transform.position.z);
							}
							
							else if (state != "enemyJumping")
							{
								audio.clip = kick;
								audio.Play();
								
								StartCoroutine(LowHitReaction(0.3f));
								enemyHP.transform.localScale = new Vector3(enemyHP.transform.localScale.x - (kickDmg),
								                                           enemyHP.transform.localScale.y,
								                                           enemyHP.transform.localScale.z);
								
								enemyHP.transform.position = new Vector3(enemyHP.transform.position.x + 0.125f,
								                                         enemyHP.transform.position.y,
								                                         enemyHP.transform.position.z);
							}
						}
					}
					
					else
					{
						anim.SetBool("isLKPressed", true);
						isKickPressed = false;
					}
				}
				
				
				// A right swipe while walking backward stops all walking and sets the animator's
				// flag bool; otherwise it starts walking forward. The left swipe below mirrors
				// this.
				if (touch == "right" && isStanding)
				{
					if (isWBPressed)
					{
						isWFPressed = false;
						isWBPressed = false;
						
						anim.SetBool("isWFPressed", false);
						anim.SetBool("isWBPressed", false);
						anim.SetBool("flag", true);
					}
					
					else
					{
						isWFPressed = true;
						isWBPressed = false;
						
						anim.SetBool("isWFPressed", true);
					}
				}
				
				if (touch == "left" && isStanding)
				{
					if (isWFPressed)
					{
						isWFPressed = false;
						isWBPressed = false;
						
						anim.SetBool("isWFPressed", false);
						anim.SetBool("isWBPressed", false);
						anim.SetBool("flag", true);
					}
					
					else
					{
						isWBPressed = true;
						isWFPressed = false;
						
						anim.SetBool("isWBPressed", true);
					}
				}
			}
		}
	}
	

	/// <summary>
	/// Only a touch in its Ended phase returns a direction, and the vertical tests come first. A
	/// finger moving from (200,300) to (300,400) gives fp.y minus lp.y of -100, so it returns "up"
	/// even though x also moved 100. Moves of 80 pixels or less return empty.
	/// </summary>
	public virtual string GetTouch()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				fp = touch.position;
				lp = touch.position;
			}
			
			if (touch.phase == TouchPhase.Moved)
			{
				lp = touch.position;
			}
			
			if (touch.phase == TouchPhase.Ended)
			{
				if (fp.y - lp.y < -80)
				{
					return "up";
				}
			
				else if (fp.y - lp.y > 80)
				{
					return "down";
				}
			
				else if (fp.x - lp.x < -80)
				{
					return "right";
				}
			
				else if (fp.x - lp.x > 80)
				{
					return "left";
				}
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// OnGUI can run several times per frame, so the timeScale writes and the font size changes to
	/// the shared skin repeat. Setting timeScale to 1 whenever not paused also overrides any other
	/// value.
	/// </summary>
	public virtual void OnGUI()
	{
		GUI.skin = skin;

		if (paused)
		{
			skin.button.fontSize = 34;
			Time.timeScale = 0;

			if (GUI.Button(resumeButtonPos, "Resume"))
				paused = false;

			if (GUI.Button(quitButtonPos, "Abandon"))
			{
				Application.LoadLevel("menu");
			}
		}
		
		else Time.timeScale = 1;




		if (!isStartDelayOver)
		{
			skin.box.fontSize = 34;
			GUI.Box(winnerPos, "Round " + round);
		}


		// The button is drawn before isDelayOver is checked, so it is always visible, but a click
		// only counts while the cooldown is open.
		if (GUI.Button(punchButtonPos, punchButton) && isDelayOver)
		{
			isPunchPressed = true;
			anim.SetBool("flag", false);
			
			isDelayOver = false;
			StartCoroutine(Delay(0.5f));
		}
		
		if (GUI.Button(kickButtonPos, kickButton) && isDelayOver)
		{
			isKickPressed = true;
			anim.SetBool("flag", false);
			
			isDelayOver = false;
			StartCoroutine(Delay(1f));
		}




		skin.box.fontSize = 24;
		GUI.Box(timerPos, "" + seconds);



		// During KO, a result and menu buttons appear only once a side has 2 wins or round has
		// reached 4. Otherwise winner stays empty while NextRound waits. Rematch resets the static
		// tallies before reloading "main"; Menu leaves them as they are.
		if (ko)
		{
			skin.box.fontSize = 34;
			skin.button.fontSize = 34;

			// Relies on a scene object named "flag", which is unrelated to the flag field or the
			// Animator bool of the same name.
			GameObject.Find("flag").transform.position = new Vector3(-1f,
			                                                        GameObject.Find("flag").transform.position.y,
			                                                        GameObject.Find("flag").transform.position.z);

			if (fighterWins == 2)
			{
				winner = "Human wins!!!";
				
				if (GUI.Button(rematchButtonPos, "Rematch"))
				{
					round = 1;
					fighterWins = 0;
					enemyWins = 0;
					
					Application.LoadLevel("main");
				}
				
				if (GUI.Button(quitButtonPos, "Menu"))
				{
					Application.LoadLevel("menu");
				}
			}
			
			else if (enemyWins == 2)
			{
				winner = "Computer wins!!!";
				
				if (GUI.Button(rematchButtonPos, "Rematch"))
				{
					round = 1;
					fighterWins = 0;
					enemyWins = 0;
					
					Application.LoadLevel("main");
				}
				
				if (GUI.Button(quitButtonPos, "Menu"))
				{
					Application.LoadLevel("menu");
				}
			}
			
			else if (round == 4)
			{
				winner = "Draw!!!";
				
				if (GUI.Button(rematchButtonPos, "Rematch"))
				{
					round = 1;
					fighterWins = 0;
					enemyWins = 0;
					
					Application.LoadLevel("main");
				}
				
				if (GUI.Button(quitButtonPos, "Menu"))
				{
					Application.LoadLevel("menu");
				}
			}

			GUI.Box(winnerPos, winner);
		}
	}
	

	/// <summary>
	/// After the wait, the enemy flinches only if the fighter's animator is in the punching or
	/// kicking state by then, and the push moves the enemy 0.2 units right. DealPunchDmg and
	/// DealKickDmg apply damage without this check.
	/// </summary>
	public virtual IEnumerator HitReaction(float time)
	{
		yield return new WaitForSeconds(time);

		AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.punching") ||
		    currentState.nameHash == Animator.StringToHash("Base Layer.kicking"))
		{
			enemyAnim.SetBool("isHit", true);
			
			enemy.position = new Vector3(enemy.position.x + 0.2f, enemy.position.y, enemy.position.z);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	
	/// <summary>
	/// Sets only the low hit reaction and the 0.2 unit push; the damage for low attacks is already
	/// applied in Update.
	/// </summary>
	public virtual IEnumerator LowHitReaction(float time)
	{
		yield return new WaitForSeconds(time);

		AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
		if (currentState.nameHash == Animator.StringToHash("Base Layer.low_punching") ||
		    currentState.nameHash == Animator.StringToHash("Base Layer.low_kicking"))
		{
			enemyAnim.SetBool("isLowHit", true);

			enemy.position = new Vector3(enemy.position.x + 0.2f, enemy.position.y, enemy.position.z);
		}
	}
	
	
	/// <summary>
	/// ko is tested before the wait, so a reaction started just before a KO still plays after it.
	/// </summary>
	public virtual IEnumerator SittingHitReaction(float time)
	{
		if (ko == false)
		{
			yield return new WaitForSeconds(time);
			enemyAnim.SetBool("isSittingHit", true);
			
			enemy.position = new Vector3(enemy.position.x + 0.2f, enemy.position.y, enemy.position.z);
		}
	}

	/// <summary>
	/// Turns the fighter's base-layer state hash into a short name by comparing it with hashes of
	/// the full "Base Layer." paths. It returns empty when none matches.
	/// </summary>
	public virtual string CurrentStateOfFighter()
	{
		AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.standing")) return "standing";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.sitting")) return "sitting";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.jumping")) return "jumping";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.punching")) return "punching";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.kicking")) return "kicking";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.low_punching")) return "low_punching";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.low_kicking")) return "low_kicking";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.walking_forward")) return "walking_forward";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.walking_backward")) return "walking_backward";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.hit")) return "hit";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.lowHit")) return "lowHit";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.sittingHit")) return "sittingHit";
		
		return "";
	}
	
	/// <summary>
	/// Enemy version of the same lookup. Update compares only a few of these names, and an empty
	/// result for an unmatched state lets every attack through.
	/// </summary>
	public virtual string CurrentStateOfEnemy()
	{
		AnimatorStateInfo currentState = enemyAnim.GetCurrentAnimatorStateInfo(0);
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemyStanding")) return "enemyStanding";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemySitting")) return "enemySitting";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemyJumping")) return "enemyJumping";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemyPunching")) return "enemyPunching";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemyKicking")) return "enemyKicking";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemy_low_punching")) return "enemy_low_punching";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemy_low_kicking")) return "enemy_low_kicking";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemy_walking_forward")) return "enemy_walking_forward";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemy_walking_backward")) return "enemy_walking_backward";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.isEnemyHit")) return "isEnemyHit";
		if (currentState.nameHash == Animator.StringToHash("Base Layer.isEnemyLowHit")) return "isEnemyLowHit";
		
		if (currentState.nameHash == Animator.StringToHash("Base Layer.enemySittingHit")) return "enemySittingHit";
		
		return "";
	}
	
	/// <summary>
	/// Reopens the attack button gate after the given cooldown in scaled time.
	/// </summary>
	public virtual IEnumerator Delay(float time)
	{
		yield return new WaitForSeconds(time);
		
		isDelayOver = true;
	}

	/// <summary>
	/// Ends the opening delay; because it uses scaled time, pausing lengthens it.
	/// </summary>
	public virtual IEnumerator StartDelay(float time)
	{
		yield return new WaitForSeconds(time);
		
		isStartDelayOver = true;
	}
	
	/// <summary>
	/// Applies punch damage after the wait, whatever the enemy is doing by then; the scale may drop
	/// below 0, which Update treats as empty.
	/// </summary>
	public virtual IEnumerator DealPunchDmg(float time)
	{
		yield return new WaitForSeconds(time);
		
		enemyHP.transform.localScale = new Vector3(enemyHP.transform.localScale.x - (punchDmg),
		                                           enemyHP.transform.localScale.y,
		                                           enemyHP.transform.localScale.z);
		
		enemyHP.transform.position = new Vector3(enemyHP.transform.position.x + 0.075f,
		                                         enemyHP.transform.position.y,
		                                         enemyHP.transform.position.z);
	}
	
	/// <summary>
	/// Kick version of DealPunchDmg, with the larger damage and bar shift.
	/// </summary>
	public virtual IEnumerator DealKickDmg(float time)
	{
		yield return new WaitForSeconds(time);
		
		enemyHP.transform.localScale = new Vector3(enemyHP.transform.localScale.x - (kickDmg),
		                                           enemyHP.transform.localScale.y,
		                                           enemyHP.transform.localScale.z);
		
		enemyHP.transform.position = new Vector3(enemyHP.transform.position.x + 0.125f,
		                                         enemyHP.transform.position.y,
		                                         enemyHP.transform.position.z);
	}

	/// <summary>
	/// Reloading "main" resets every instance field, including timer, count, roundFlag and winFlag,
	/// while the static round and win tallies carry over.
	/// </summary>
	public virtual IEnumerator NextRound(float time)
	{
		yield return new WaitForSeconds(time);
		
		Application.LoadLevel("main");
	}
}
