/*
 * Plays a character's sounds through three AudioSources that it adds to its own GameObject in
 * Awake. Voice lines are picked at random from per-event clip lists and go to a 3D voice source.
 * Most of them pass a random chance check first and are skipped while another voice line plays.
 * Footsteps are driven each frame from the vThirdPersonController's state, at a rate set by its
 * movement mode. Resupply sounds go to a non-spatial source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Invector.CharacterController;
using UnityEngine.Audio;

public class vThirdPersonAudioController : MonoBehaviour 
{  
  public AudioMixerGroup SE;
  public List<AudioClip> footSteps = new List<AudioClip>();
  public List<AudioClip> battleCries = new List<AudioClip>();
  public List<AudioClip> reloading = new List<AudioClip>();
  public List<AudioClip> enemySpotted = new List<AudioClip>();
  public List<AudioClip> tankSpotted = new List<AudioClip>();
  public List<AudioClip> medicCall = new List<AudioClip>();
  public List<AudioClip> grenadeThrow = new List<AudioClip>();
  public List<AudioClip> hurtMoans = new List<AudioClip>();
  public List<AudioClip> finalMoans = new List<AudioClip>();
  public List<AudioClip> finalMoanRunOver = new List<AudioClip>();
	public float footstepVolume = 0.5f;
	public float footstepRateWalking = 0.5f;
	public float footstepRateSprinting = 0.35f;
	public float footstepRateCrouching = 0.5f;
	public float footStepRateProning = 1.0f;
	public int vocalFrequency = 64;
	public float vocalDistance = 1200f;
	public AudioRolloffMode vocalRollOffMode;
	public AudioClip ammoResupply = null;
	public AudioClip healthResupply = null;
	public AudioClip grenadePullAndThrow = null;
    
  AudioSource voiceSource;
  AudioSource footSource;
  AudioSource resupplySource = null;
  float timeToNextFootsteps;
  float footstepLoopRate = 0.5f;
  bool playFootsteps;
  vThirdPersonController cc;

  /// <summary>
  /// Mixer group, distance, rolloff and footstep volume are read here once. Changing them later has
  /// no effect on the sources already created.
  /// </summary>
  void Awake(){
    cc = GetComponent<vThirdPersonController>();
    voiceSource = this.gameObject.AddComponent<AudioSource>();
    voiceSource.spatialBlend = 1f;
    voiceSource.playOnAwake = false;
    voiceSource.dopplerLevel = 0;
    voiceSource.outputAudioMixerGroup = SE;
    voiceSource.maxDistance = vocalDistance;
    voiceSource.rolloffMode = vocalRollOffMode;
    
    footSource = this.gameObject.AddComponent<AudioSource>();
    footSource.spatialBlend = 1f;
    footSource.volume = footstepVolume;
    footSource.playOnAwake = false;
    footSource.dopplerLevel = 0;
    footSource.outputAudioMixerGroup = SE;
    
    resupplySource = this.gameObject.AddComponent<AudioSource>();
		// A spatialBlend of 0 makes resupply sounds play at full level whatever the listener's
		// distance.
		resupplySource.spatialBlend = 0.0f;
		resupplySource.volume = 1f;
  }

  void Update(){
    PlayFootstepLoop();
  }
  
  /// <summary>
  /// The moan methods skip the chance roll and the isPlaying check, so moans always play when clips
  /// exist and may overlap other voice lines.
  /// </summary>
  public void PlayHurtMoan(){
  	if(hurtMoans.Count > 0){
  		voiceSource.PlayOneShot(hurtMoans[UnityEngine.Random.Range(0,hurtMoans.Count)]);
  	}
  }
  
  public void PlayFinalMoan(){
  	if(finalMoans.Count > 0){
  		voiceSource.PlayOneShot(finalMoans[UnityEngine.Random.Range(0,finalMoans.Count)]);
  	}
  } 
  
  public void PlayFinalMoanRunOver(){
  	if(finalMoanRunOver.Count > 0){
  		voiceSource.PlayOneShot(finalMoanRunOver[UnityEngine.Random.Range(0,finalMoanRunOver.Count)],1f);
  	}
  }   
  
  public void PlayBattleCry(){
  	// The integer Random.Range excludes its upper bound, so it yields 0 to vocalFrequency. Only
  	// the top value passes, a chance of 1 in 65 with the default of 64. At 0 the line always
  	// passes.
  	if(UnityEngine.Random.Range(0,vocalFrequency +1) != vocalFrequency){
  		return;
  	}
  	
  	// StartCoroutine needs an active object, so inactive characters skip the cry.
  	if(this.gameObject.activeSelf){
    		StartCoroutine(BattleCry());
  	}
  }
  
  IEnumerator BattleCry(){
  		yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 5.00f));
    	// isPlaying is checked after the delay of up to 5 s, so any line that started during the
    	// wait suppresses the cry.
    	if(battleCries.Count > 0 && !voiceSource.isPlaying){
    	   voiceSource.PlayOneShot(battleCries[UnityEngine.Random.Range(0,battleCries.Count)]);
    	 }
  }
  
  public void PlayEnemySpotted(){
  		if(UnityEngine.Random.Range(0,vocalFrequency +1) != vocalFrequency){
  		return;
  	}
  	
  	if(enemySpotted.Count > 0 && !voiceSource.isPlaying){
  		voiceSource.PlayOneShot(enemySpotted[UnityEngine.Random.Range(0,enemySpotted.Count)]);
  	}
  }
  
  public void PlayGrenadeThrow(){
  	if(UnityEngine.Random.Range(0,vocalFrequency +1) != vocalFrequency){
  		return;
  	}

  	if(grenadeThrow.Count > 0 && !voiceSource.isPlaying){
  		voiceSource.PlayOneShot(grenadeThrow[UnityEngine.Random.Range(0,grenadeThrow.Count)]);
  	}
  }
  
  public void PlayMedicCall(){
  	if(UnityEngine.Random.Range(0,vocalFrequency +1) != vocalFrequency){
  		return;
  	}
  	
  	if(medicCall.Count > 0 && !voiceSource.isPlaying){
  		voiceSource.PlayOneShot(medicCall[UnityEngine.Random.Range(0,medicCall.Count)]);
  	}
  }
  
  public void PlayReloading(){
  	if(UnityEngine.Random.Range(0,vocalFrequency +1) != vocalFrequency){
  		return;
  	}
  	
  	if(reloading.Count > 0 && !voiceSource.isPlaying){
  		voiceSource.PlayOneShot(reloading[UnityEngine.Random.Range(0,reloading.Count)]);
  	}	
  }
  
  public void PlayTankSpotted(){
  	if(UnityEngine.Random.Range(0,vocalFrequency +1) != vocalFrequency){
  		return;
  	}
  	
  	if(tankSpotted.Count > 0 && !voiceSource.isPlaying){
  		voiceSource.PlayOneShot(tankSpotted[UnityEngine.Random.Range(0,tankSpotted.Count)]);
  	}	
  }
  
  public void PlayFootstepLoop(){
    if(cc.isGrounded){
      // Only an InputVertical of at least 0.1 counts as moving, so moving backward or strafing
      // with no forward input makes no footsteps.
      if(cc.animator.GetFloat("InputVertical") < 0.1f){
      		playFootsteps = false;
      }else{
      		playFootsteps = true;
      }
      
      // Example: a sprint step at Time.time 10.0 schedules the next one for 10.35.
      if (Time.time > timeToNextFootsteps && playFootsteps && footSteps.Count > 0){
      	  // The checks run in order, so the last true flag wins: proning over crouching over
      	  // sprinting over walking. With no flag set, the previous rate stays.
      	  if(cc.isWalking){footstepLoopRate = footstepRateWalking;}
      	  if(cc.isSprinting){footstepLoopRate = footstepRateSprinting;}
      	  if(cc.isCrouching){footstepLoopRate = footstepRateCrouching;}
      	  if(cc.isProning){footstepLoopRate = footStepRateProning;}
		  
          footSource.PlayOneShot(footSteps[UnityEngine.Random.Range(0,footSteps.Count)]);
      	  timeToNextFootsteps = Time.time + footstepLoopRate;
      }       
    }
  }

	public void PlayAmmoResupplySFX()
	{
		if(ammoResupply)
		{
			// Plays at the source's own volume, which Awake sets to 1.
			resupplySource.PlayOneShot(ammoResupply, this.resupplySource.volume);
		}
	}

	public void PlayHealthResupplySFX()
	{
		if(healthResupply)
		{
			resupplySource.PlayOneShot(healthResupply, this.resupplySource.volume);
		}
	}
	
	public void PlayGrenadeThrowSFX()
	{
		if(grenadePullAndThrow != null)
		{
			// Unlike the voice lines, this plays on the voice source even while another line is
			// playing.
			voiceSource.PlayOneShot(grenadePullAndThrow, 1f);
		}
	}	
}
