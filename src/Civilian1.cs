/*
 * Moves a civilian along its waypoints with a NavMeshAgent and changes its animation by its
 * distance to one entry of Gorilla: Walk when far and Run when nearer. When it is close while
 * gameplay's Attac_Civilian is set, it stops, plays its death and later raises civildead, which
 * gameplay turns into points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Civilian1 : MonoBehaviour
{
    public Transform[] Gorilla;
	private float dist;
	private Animator anim;
	private GameObject player1;
	private JoystickEvent joystick1;
	private gameplay gamobj;
	public Transform[] waypoints;
	public int next = 0;
	private UnityEngine.AI.NavMeshAgent agent;
	public AudioClip Die_Sound;
	private AudioSource audio;
	private bool dying;

    // Use this for initialization
    void Start()
    {
		audio = GetComponent<AudioSource>();
		agent = gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
		gamobj = FindObjectOfType(typeof(gameplay)) as gameplay;
		joystick1 = FindObjectOfType(typeof(JoystickEvent)) as JoystickEvent;
		anim = GetComponent<Animator>();
    }

	void Update() //main function 
	{ 
		player1 = GameObject.FindGameObjectWithTag("Player");
		if(player1 != null)
		{
			// The index is inappurchase.count, the same index gameplay.Start uses to show one
			// Current_player entry; without a Player-tagged object, dist keeps its last value.
			dist = Vector3.Distance(transform.position, Gorilla[inappurchase.count].position);
		}
		if (dist > 30 && (gamobj.ForcTrig == false))
		{
			anim.Play("Walk");	
		}
		else if((dist < 30 && dist > 10) && (gamobj.ForcTrig == false))
		{
			anim.Play("Run");	
		}
		else if(dist < 10 && gamobj.Attac_Civilian == true)
		{
			agent.Stop();
			gamobj.joystick.SetActive(false);
			if(!dying) StartCoroutine(deathwait2());
		}
		else if(dist > 10)
		{
			agent.Resume();
		}
		
		// Civilian Moving Waypoint
		if (agent.remainingDistance <= 0.5f)
		{
			agent.SetDestination(waypoints[next].position);
			// Wraps around: with 3 waypoints, next 2 becomes 0.
			next = (next + 1) % waypoints.Length;
		}
	}
	
	/// <summary>
	/// Starts once, on the first frame with dist &lt; 10 and Attac_Civilian true; the flag is cleared
	/// after 2.5 s.
	/// </summary>
	IEnumerator deathwait2() // Civilian Die anim and sound delay
	{
			// Set before the first yield so that Update's check on the following frames sees it.
			dying = true;
			anim.Play("Die");
			AudioSource.PlayClipAtPoint(Die_Sound, transform.position);
			yield return new WaitForSeconds (2.5f);
			gamobj.joystick.SetActive(true);
			gamobj.civildead = true; 
			gameObject.SetActive(false);
			gamobj.Attac_Civilian = false;
	}
}
