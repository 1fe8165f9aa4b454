/*
 * Runs one level. Start reads MadLevel.arguments (A1 to A20) to pick a countdown, a spawn point
 * for Player_1[0], a target score and whether the rate or start window opens first. The timer
 * counts only after ok() closes the start window. Other scripts raise flags such as civildead,
 * Lamposttrig and ForcTrig, and Update turns each into points and clears it; Civilian1 also reads
 * ForcTrig and Attac_Civilian from here. Reaching the target starts waitsuccess, which marks
 * completion, saves the score to PlayerPrefs and shows the success window, while running out of
 * time shows the fail window and freezes time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using MadLevelManager;
using SIS;

public class gameplay : MonoBehaviour {

    /// <summary>
    /// Set only by MarkLevelCompleted; WaitForAnimation reads it to choose between advancing and
    /// the level select screen.
    /// </summary>
    bool completed;
	public Canvas RateWind, Startcanvas;
	public Text lvl;
	public Canvas successwind, failwind, pausewind;
	/// <summary>
	/// Points earned in this level; reset in Start and compared against the level's target every
	/// frame.
	/// </summary>
	[HideInInspector]
	public int levelsore ;
	/// <summary>
	/// Cached copy of the saved TotalScore, re-read from PlayerPrefs at the top of every Update.
	/// </summary>
	[HideInInspector]
	public int totalscore ;
	public Text leveltxt;

	/// <summary>
	/// Seconds left; set per level in Start, counted down in Update, and forced to 0 once it drops
	/// below 1.
	/// </summary>
	public float MyTimer;
	
	public Text Time1, totltxt, failed_txt;
	/// <summary>
	/// While true the countdown is frozen; true from Start until ok(), and again once the level
	/// succeeds.
	/// </summary>
	bool Stoptime;
	public GameObject joystick;
	[HideInInspector]
	public bool Lamposttrig;
	public bool civildead;
	[HideInInspector]
	public bool ForcTrig, Attac_Civilian;
	public bool LevelCompleted1;
	
	public GameObject cam1, cam2, Bloodparticle, attackpoint;
	[HideInInspector]
	public Transform[] Player_1;
	public GameObject[] Player_pos, Current_player;
	public AudioClip sound_touch;
	AudioSource audio;
	AudioClip defaultClip;
	public AudioClip Win_Sound;
	[HideInInspector]
	public bool adsOff;
	public bool suucessTrig; 
	public static bool AdOnes; 

	/// <summary>
	/// 0 until a success coroutine has been started, then 1, so waitsuccess runs once per scene
	/// load.
	/// </summary>
	int successStarted;

    // Use this for initialization
    void Start () 
	{
		// Time.timeScale is global and survives a scene reload, so a restart after the fail or
		// pause window (both set it to 0) needs this reset.
		Time.timeScale = 1;
		audio = GetComponent<AudioSource>();
		audio.volume = 1;
		defaultClip = audio.clip;
		joystick.SetActive(false);
		
		
		levelsore = 0;
		cam1.SetActive(true);
		cam2.SetActive(false);
		Stoptime = true;
		LevelCompleted1 = false;
		// Each reference is replaced by the Canvas on its own GameObject; all windows start hidden
		// and one is reopened below for the chosen level.
		successwind = successwind.GetComponent<Canvas>();
		failwind = failwind.GetComponent<Canvas>();
		pausewind = pausewind.GetComponent<Canvas>();
		Startcanvas = Startcanvas.GetComponent<Canvas>();
		RateWind = RateWind.GetComponent<Canvas>();


		Startcanvas.enabled = false;
		successwind.enabled = false;
		failwind.enabled = false;
		pausewind.enabled = false;
		RateWind.enabled = false;

		// Only indices 0 to 2 are hidden here, so Current_player needs at least three entries;
		// inappurchase.count then picks the one to show and must be a valid index.
		for (int i = 0; i < 3; i++) 
			{
				Current_player[i].SetActive(false);
			}
		Current_player[inappurchase.count].SetActive(true);

		// Every level block follows one pattern: the Player_pos index is the level number minus
		// one (A7 uses Player_pos[6]), the timer is 150 s for A1 and A2, 350 s for A3 to A10, 600
		// s for A11 and 650 s for A12 to A20, and the score in the text equals the threshold
		// Update checks. A1 and the even levels open the start window; the odd levels from A3 open
		// the rate window first. If arguments matches none, no window opens and MyTimer keeps its
		// Inspector value.
		if (MadLevel.arguments == "A1") ///Level 1
		{
			MyTimer = 150;
			Startcanvas.enabled = true;
			Player_1[0].transform.position = Player_pos[0].transform.position;
			string levelstr = "Score "+150+" points by destroying every thing in your way to complete level"; //Showing level score in bottom
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A2") ///Level 2
		{		
			MyTimer = 150;
			Startcanvas.enabled = true;
			Player_1[0].transform.position = Player_pos[1].transform.position;
			string levelstr = "Score "+250+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A3") ///Level 3
		{
			MyTimer = 350;
			RateWind.enabled = true;
			
			Player_1[0].transform.position = Player_pos[2].transform.position;
			string levelstr = "Score "+350+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A4") ///Level 4
		{
			
			MyTimer = 350;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[3].transform.position;
			string levelstr = "Score "+450+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A5") ///Level 5
		{
			MyTimer = 350;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[4].transform.position;
			string levelstr = "Score "+570+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A6") ///Level 6
		{
			
			MyTimer = 350;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[5].transform.position;
			string levelstr = "Score "+650+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A7") ///Level 7
		{
			MyTimer = 350;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[6].transform.position;
			string levelstr = "Score "+750+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A8") ///Level 8
		{
			
			MyTimer = 350;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[7].transform.position;
			string levelstr = "Score "+850+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A9") ///Level 9
		{
			MyTimer = 350;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[8].transform.position;
			string levelstr = "Score "+950+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A10") ///Level 10
		{
			MyTimer = 350;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[9].transform.position;
			string levelstr = "Score "+850+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A11") ///Level 11
		{
			MyTimer = 600;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[10].transform.position;
			string levelstr = "Score "+950+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A12") ///Level 12
		{
			MyTimer = 650;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[11].transform.position;
			string levelstr = "Score "+950+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A13") ///Level 13
		{
			MyTimer = 650;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[12].transform.position;
			string levelstr = "Score "+950+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A14") ///Level 14
		{
			MyTimer = 650;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[13].transform.position;
			string levelstr = "Score "+1100+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A15") ///Level 15
		{
			MyTimer = 650;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[14].transform.position;
			string levelstr = "Score "+1200+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A16") ///Level 16
		{
			MyTimer = 650;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[15].transform.position;
			string levelstr = "Score "+1250+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A17") ///Level 17
		{
			MyTimer = 650;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[16].transform.position;
			string levelstr = "Score "+1300+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A18") ///Level 18
		{
			MyTimer = 650;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[17].transform.position;
			string levelstr = "Score "+1350+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A19") ///Level 19
		{
			MyTimer = 650;
			RateWind.enabled = true;
			Player_1[0].transform.position = Player_pos[18].transform.position;
			string levelstr = "Score "+1400+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}

		if (MadLevel.arguments == "A20") ///Level 20
		{
			MyTimer = 650;
			Startcanvas.enabled = true;
			
			Player_1[0].transform.position = Player_pos[19].transform.position;
			string levelstr = "Score "+1500+" points by destroying every thing in your way to complete level";
			lvl.text = levelstr;
		}
	}
	
	/// <summary>
	/// Closes the rate window and opens the start window, so the level still waits for ok() before
	/// its timer runs.
	/// </summary>
	public void NoRate()
	{
		
		Time.timeScale = 1;
		RateWind.enabled = false;
		Startcanvas.enabled = true;
	}
	/// <summary>
	/// Same window change as NoRate, after opening the rating URL.
	/// </summary>
	public void Rate1()
	{
		Play_ButtonClickSound();
		Time.timeScale = 1;
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.lorletor.policehillcriminalchase");
		RateWind.enabled = false;
		Startcanvas.enabled = true;
	}

	void Play_ButtonClickSound()
    {
        AudioSource.PlayClipAtPoint(sound_touch, transform.position);
    }

	IEnumerator waitSeconds()
	{
		yield return new WaitForSeconds (0.1f);
		audio.clip = defaultClip;
		audio.loop = true;
		audio.Play();
	}

	/// <summary>
	/// Clearing Stoptime lets Update count MyTimer down, and the joystick becomes usable.
	/// </summary>
	public void ok()
	{
		Play_ButtonClickSound();
		Stoptime = false;
		Startcanvas.enabled = false;
		joystick.SetActive(true);
	}
    
    // Update is called once per frame
    void Update () 
	{
		
		// PlayerPrefs.GetInt gives 0 when TotalScore was never saved.
		totalscore = PlayerPrefs.GetInt("TotalScore");

		/// Timer Part
		
        if (MyTimer > 1 && Stoptime == false)
		{
		
			// Counts down in scaled time, so it stalls while timeScale is 0; the display is
			// floored, e.g. 149.7 shows 149. While Stoptime is true and MyTimer is at least 1,
			// neither branch runs and the display holds.
			MyTimer -= Time.deltaTime;
			int t = Mathf.FloorToInt(MyTimer);
			Time1.text = t.ToString();
		}
		
		else if(MyTimer < 1)
		{
			// Once MyTimer is below 1 this branch repeats every frame: it pins the timer at 0,
			// shows the fail window with the saved total and keeps time frozen.
			MyTimer = 0;

			joystick.SetActive (false);
			failwind.enabled = true;
			totalscore = PlayerPrefs.GetInt("TotalScore");
			failed_txt.text = totalscore.ToString();
			Time.timeScale = 0;
			 
			
		}


		/// Score Part
		if (ForcTrig)
		{
			// Cleared right after scoring, so each raise is worth one point; while it is set,
			// Civilian1 skips its Walk and Run animations.
			levelsore = levelsore + 1; //Point Adding In Each Round
			leveltxt.text = levelsore.ToString();
			ForcTrig = false;
		
		}

		// GetKey is true on every frame the key is held; like pausebutton, it freezes time only
		// while no other window is showing.
		if(Input.GetKey(KeyCode.Escape)) /// Pause Button
		{
			pausewind.enabled = true;
			joystick.SetActive (false);
			if(successwind.enabled == false && failwind.enabled == false && Startcanvas.enabled == false)
				Time.timeScale = 0;
		}

		if(civildead)
		{
			// Raised by Civilian1 when its death delay ends and worth 20 points; Lamposttrig below
			// adds 6, so two civilians and five lampposts give 40 + 30 = 70.
			levelsore = levelsore + 20;
			leveltxt.text = levelsore.ToString();
			civildead = false;
		}
		
		if(Lamposttrig)
		{
			levelsore = levelsore + 6;
			leveltxt.text = levelsore.ToString();
			Lamposttrig = false;
		}

		// All Level Score When Sucessoptional complete then Level Sucessful
		if (MadLevel.arguments == "A1" && levelsore >= 150 && successStarted == 0) {
			
			// Setting successStarted right after starting the coroutine keeps later frames, where
			// levelsore is still at or above the target, from starting it again.
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A2" && levelsore >= 250 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A3" && levelsore >= 350 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A4" && levelsore >= 450 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A5" && levelsore >= 570 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A6" && levelsore >= 650 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A7" && levelsore >= 750 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A8" && levelsore >= 850 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A9" && levelsore >= 950 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A10" && levelsore >= 850 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
			}
		
		if (MadLevel.arguments == "A11" && levelsore >= 950 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A12" && levelsore >= 950 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A13" && levelsore >= 950 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A14" && levelsore >= 1100 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A15" && levelsore >= 1200 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A16" && levelsore >= 1250 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A17" && levelsore >= 1300 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A18" && levelsore >= 1350 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A19" && levelsore >= 1400 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
		
		if (MadLevel.arguments == "A20" && levelsore >= 1500 && successStarted == 0) {
			
			StartCoroutine (waitsuccess());
			successStarted = 1;
		}
	}
	
	IEnumerator waitsuccess()
	{
		
		// Runs the camera switch alongside; it fires after 1.5 s, before this coroutine's 5 s wait
		// ends.
		AudioSource.PlayClipAtPoint(Win_Sound, transform.position);
		StartCoroutine (wait_cam());
		joystick.SetActive (false);
		// Freezes the countdown while the success sequence plays.
		Stoptime = true;
		MarkLevelCompleted ();
		LevelCompleted1 = true;
		// Scaled-time wait, so pausing with Escape during these 5 s delays the success window.
		yield return new WaitForSeconds (5);
		successwind.enabled = true;
		// Adds the level score plus a flat 250 bonus to the saved total: with 1000 saved and
		// levelsore 152 the new total is 1402. totalscore was re-read from PlayerPrefs in this
		// frame's Update, so it matches the saved value.
		PlayerPrefs.     SetInt("TotalScore",      totalscore + levelsore + 250);
		totalscore = PlayerPrefs.GetInt("TotalScore");
		totltxt.text = totalscore.ToString();
		LevelCompleted1 = false;
	}

	/// <summary>
	/// Swaps the active camera from cam1 to cam2 after 1.5 s of scaled time.
	/// </summary>
	IEnumerator wait_cam()
	{
		yield return new WaitForSeconds (1.5f);
		cam1.SetActive (false);
		cam2.SetActive (true);
	}
	
	
	/// <summary>
	/// Skips the interstitial when DBManager reports no_ads as purchased; the scene change itself
	/// waits 2 s in WaitForAnimation.
	/// </summary>
	public void nextLevel()
	{
		if(!DBManager.isPurchased("no_ads"))
		{
			ConsoliAds.Instance.ShowInterstitial(1);
		}
		Play_ButtonClickSound();
		StartCoroutine (WaitForAnimation());
		firebase.f_base.AnalyticsLevelUp();
	}
	
	public void HomeButton()
	{
		Play_ButtonClickSound();
	    Application.LoadLevel("MainMenu");
		
	}
	
	/// <summary>
	/// Reloading the scene re-runs Start, which restores the level's initial state.
	/// </summary>
	public void RestartButton()
	{
		if(!DBManager.isPurchased("no_ads"))
		{
			ConsoliAds.Instance.ShowInterstitial(2);
		}
		Play_ButtonClickSound();
		Application.LoadLevel(Application.loadedLevel);
	}

	public void RateButton()
	{
		Play_ButtonClickSound();
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.lorletor.policehillcriminalchase");
	}
	public void ResumeButton()
	{
		Play_ButtonClickSound();
		Time.timeScale = 1;
		joystick.SetActive(true);
		pausewind.enabled =false;
	}
	
	/// <summary>
	/// Ignored while the success, fail or start window is up, so pausing cannot cover those windows
	/// or freeze their flow.
	/// </summary>
	public void pausebutton()
	{
		Play_ButtonClickSound();
		if(successwind.enabled == false && failwind.enabled == false && Startcanvas.enabled == false)
		{
			pausewind.enabled = true;
			joystick.SetActive (false);
			Time.timeScale = 0;
		}
	}
	void MarkLevelCompleted()
	{
        // Saves completion under the current level name in MadLevelProfile before the success
        // window appears.
        MadLevelProfile.SetCompleted(MadLevel.currentLevelName, true);
        completed = true;
    }

	/// <summary>
	/// After 2 s, a completed level goes to the extension's next step if one can continue, else to
	/// the next Level-type entry in the group, else to the level select screen; a level that was
	/// not completed always goes to level select.
	/// </summary>
	IEnumerator WaitForAnimation()
	{
		yield return new WaitForSeconds(2);
		if (completed) 
		{
			if (MadLevel.hasExtension && MadLevel.CanContinue()) 
			{
				MadLevel.Continue();
			} 
			else if (MadLevel.HasNextInGroup(MadLevel.Type.Level)) 
			{
				MadLevel.LoadNextInGroup(MadLevel.Type.Level);
			} 

			else 
			{
				LoadLevelSelectScreen();
			}
		} 

		else 
		{
			LoadLevelSelectScreen();
		}
	}

	/// <summary>
	/// Prefers a level named MainLevel anywhere in the active configuration; otherwise takes the
	/// lowest-order level of type Other in the current group, and logs an error when the group has
	/// none.
	/// </summary>
	public void LoadLevelSelectScreen() 
	{
        if (MadLevel.activeConfiguration.FindLevelByName("MainLevel") != null)
        {
            MadLevel.LoadLevelByName("MainLevel");
        }
        
		else {

            string groupName = MadLevel.currentGroupName;
            MadLevelConfiguration.Group group = MadLevel.activeConfiguration.FindGroupByName(groupName);
            var levels = from level in MadLevel.activeConfiguration.levels
                         where level.groupId == @group.id && level.type == MadLevel.Type.Other
                         orderby level.order
                         select level;

            MadLevelConfiguration.Level first = levels.FirstOrDefault();
            if (first != null)
            {
                MadLevel.LoadLevelByName(first.name);
            }
            
			else 
			{
                Debug.LogError("Cannot found level to get back to :-(");
            }
        }
    }
}
