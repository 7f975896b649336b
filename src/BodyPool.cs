/*
 * Keeps pre-built, inactive ragdoll copies of each team's bot and swaps one in when a bot dies.
 * Initialize reads the ragdoll and corpse settings from PlayerPrefs, then clones the first bot of
 * each team bodyCount times, stripping audio and disabling scripts and physics on each clone.
 * ReplaceBotWithRagdoll takes the next clone from the team's pool, places it at the dead bot,
 * copies limb pose, materials and velocity, and hides the bot's own meshes. Each pool is reused as
 * a ring, so after all its clones are used the oldest corpse is moved to the newest death.
 */
using Invector.CharacterController;
using System.Collections.Generic;
using UnityEngine;

public class BodyPool : MonoBehaviour {

    /// <summary>
    /// Corpses per bot; zero turns the pool off, and ReplaceBotWithRagdoll then does nothing.
    /// </summary>
    public int bodyMultiplier;
    public List<GameObject> team0Bodies = new List<GameObject>();
    public List<GameObject> team1Bodies = new List<GameObject>();
    /// <summary>
    /// Ring cursors into each team's list; each advances by one per ragdoll shown and wraps at
    /// bodyCount.
    /// </summary>
    private int team0BodyIndex;
    private int team1BodyIndex;

    /// <summary>
    /// Clones made for each team, equal to bodyMultiplier times the bots of both teams together.
    /// </summary>
    private int bodyCount;

    private GameObject corpseContainer;

    public void Initialize(List<vThirdPersonController> team0Bots, List<vThirdPersonController> team1Bots) {
        // Ragdolls are on unless the stored setting is something other than 1; turning them off
        // forces the multiplier to zero.
        bool useRagdolls = PlayerPrefs.GetInt("UseRagdolls", 1) == 1 ? true : false;
        bodyMultiplier = PlayerPrefs.GetInt("corpseMultiplier", 0);
        if(!useRagdolls) {
            bodyMultiplier = 0;
        }

        // Returning here leaves corpseContainer null and both lists empty.
        if(bodyMultiplier == 0) {
            return;
        }

        corpseContainer = new GameObject("Corpse Container");

        // For example, a multiplier of 2 with 10 and 8 bots gives 36 clones for each team, 72 in
        // all.
        bodyCount = bodyMultiplier * (team0Bots.Count + team1Bots.Count);

        if (team0Bots.Count > 0) {
            // Only the first bot is cloned, so every corpse of a team starts as a copy of that
            // bot; materials are copied over on death.
            InitializeTeam0Bodies(team0Bots[0].gameObject);
        }

        if (team1Bots.Count > 0) {
            InitializeTeam1Bodies(team1Bots[0].gameObject);
        }

    }

    public void InitializeTeam0Bodies(GameObject team0Bot) {
        for (int i = 0; i < bodyCount; i++) {
            // Clones start at the origin under the container; ReplaceBotWithRagdoll moves them
            // into place.
            GameObject body = Instantiate(team0Bot, Vector3.zero, transform.rotation, corpseContainer.transform);
            body.name = "Team 0 Ragdoll";

            BasicBotController botController = body.GetComponent<BasicBotController>();
            vThirdPersonInput input = body.GetComponent<vThirdPersonInput>();
            vThirdPersonController cc = body.GetComponent<vThirdPersonController>();
            vThirdPersonAudioController audioController = body.GetComponent<vThirdPersonAudioController>();
            BulletSnapSphere bulletSnapSphere = body.GetComponent<BulletSnapSphere>();

            // AudioSource components are destroyed outright rather than disabled.
            AudioSource[] audioSources = body.GetComponents<AudioSource>();
            foreach(AudioSource source in audioSources) {
                Destroy(source);
            }

            body.GetComponent<BasicDeath>().dead = true;
            botController.isDead = true;
            botController.airborne = false;
            cc.basicShoot.gameObject.SetActive(false);

            // The root body is made kinematic and its capsule collider and animator are switched
            // off, leaving motion to the limb rigidbodies set up in ReplaceBotWithRagdoll.
            cc._rigidbody.isKinematic = true;
            cc.SetSkinnedMeshRenderersUpdateWhenOffscreen(true);
            cc.isDead = true;
            cc._capsuleCollider.enabled = false;
            cc.animator.enabled = false;

            DestroyParachuteIfParentsToBot(cc);


            // Disable some components so that it doesn't lag the game
            if (botController != null) {
                botController.enabled = false;
            }

            if (input != null) {
                input.enabled = false;
            }

            if (cc != null) {
                cc.enabled = false;
            }

            if (audioController != null) {
                audioController.enabled = false;
            }

            if (bulletSnapSphere != null) {
                bulletSnapSphere.enabled = false;
            }
            // End Disable Components

            team0Bodies.Add(body);
            // Clones stay inactive until taken from the pool.
            body.SetActive(false);  
        }
    }

    /// <summary>
    /// Only direct children are scanned, and if several names contain parachute, ignoring case,
    /// only the last one is destroyed.
    /// </summary>
    private void DestroyParachuteIfParentsToBot(vThirdPersonController cc) {
        int index = -1;

        for (int i = 0; i < cc.gameObject.transform.childCount; i++) {
            GameObject child = cc.gameObject.transform.GetChild(i).gameObject;

            if (child.gameObject.name.ToLower().Contains("parachute")) {
                index = i;
            }
        }

        if(index != -1) {
            Destroy(cc.gameObject.transform.GetChild(index).gameObject);
        } 
    }

    /// <summary>
    /// Same setup as team 0, except the parachute is removed after the scripts are disabled.
    /// </summary>
    public void InitializeTeam1Bodies(GameObject team1Bot) {
        for (int i = 0; i < bodyCount; i++) {
            GameObject body = Instantiate(team1Bot, Vector3.zero, transform.rotation, corpseContainer.transform);
            body.name = "Team 1 Ragdoll";

            BasicBotController botController = body.GetComponent<BasicBotController>();
            vThirdPersonInput input = body.GetComponent<vThirdPersonInput>();
            vThirdPersonController cc = body.GetComponent<vThirdPersonController>();
            vThirdPersonAudioController audioController = body.GetComponent<vThirdPersonAudioController>();
            BulletSnapSphere bulletSnapSphere = body.GetComponent<BulletSnapSphere>();

            body.GetComponent<BasicDeath>().dead = true;
            botController.isDead = true;
            botController.airborne = false;
            cc.basicShoot.gameObject.SetActive(false);

            cc._rigidbody.isKinematic = true;
            cc.SetSkinnedMeshRenderersUpdateWhenOffscreen(true);
            cc.isDead = true;
            cc._capsuleCollider.enabled = false;
            cc.animator.enabled = false;

            // Destroy or disable some components so that it doesn't lag the game
            AudioSource[] audioSources = body.GetComponents<AudioSource>();
            foreach (AudioSource source in audioSources) {
                Destroy(source);
            }



            if (botController != null) {
                botController.enabled = false;
            }

            if (input != null) {
                input.enabled = false;
            }

            if (cc != null) {
                cc.enabled = false;
            }

            if (audioController != null) {
                audioController.enabled = false;
            }

            if (bulletSnapSphere != null) {
                bulletSnapSphere.enabled = false;
            }

            DestroyParachuteIfParentsToBot(cc);

            // End Destroy Components

            team1Bodies.Add(body);
            body.SetActive(false);   
        }
    }

    /// <summary>
    /// Does nothing while the pool is off or when the object has an enabled vThirdPersonInput.
    /// </summary>
    public void ReplaceBotWithRagdoll(GameObject bot) {
        if(bodyMultiplier == 0) {
            return;
        }

        vThirdPersonInput input = bot.GetComponent<vThirdPersonInput>();
        if (input != null && input.enabled) {
            return;
        }

        vThirdPersonController cc = bot.GetComponent<vThirdPersonController>();
        // Team 0 draws from team0Bodies and any other team value from team1Bodies, at that pool's
        // cursor.
        GameObject bodyFromPool = cc.Team == 0 ? team0Bodies[team0BodyIndex] : team1Bodies[team1BodyIndex];

        // Including inactive children, the clone's meshes are hidden while it is activated and
        // posed, then shown again at the end.
        SkinnedMeshRenderer[] botSkins = bodyFromPool.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach(SkinnedMeshRenderer botSkin in botSkins) {
            botSkin.enabled = false;
        }

        bodyFromPool.SetActive(true);
        bodyFromPool.transform.SetPositionAndRotation(bot.transform.position, bot.transform.rotation);

        BasicDeath bodyDeath = bodyFromPool.GetComponent<BasicDeath>();
        BasicDeath botDeath = bot.GetComponent<BasicDeath>();
        // The two lists are paired by index, so the bot's list must be in the same order and at
        // least as long as the clone's.
        List<Rigidbody> bodyParts = bodyDeath.GetBodyParts();
        List<Rigidbody> botParts = botDeath.GetBodyParts();

        bodyDeath.Ragdoll();

        BulletImpactForceTransfer bulletTransfer = bot.GetComponent<BulletImpactForceTransfer>();

        for(int i = 0; i < bodyParts.Count; i++) {
            bodyParts[i].gameObject.transform.localPosition = botParts[i].gameObject.transform.localPosition;
            bodyParts[i].gameObject.transform.localRotation = botParts[i].gameObject.transform.localRotation;
            bodyParts[i].isKinematic = false;
            // VelocityChange ignores mass: a bot moving at 2 units per second along x gives every
            // limb an extra 6 along x.
            bodyParts[i].AddForce(cc._rigidbody.velocity * 3, ForceMode.VelocityChange);

            // The bullet push is applied only when the recorded hit came within the current frame.
            if (bulletTransfer != null && bulletTransfer.timeOfHit + Time.deltaTime > Time.time) {
                // The stored impact vector is applied reversed, as a plain force.
                bodyParts[i].AddForce(-bulletTransfer.bulletImpactForce);
            }
        }

        // Children are matched by index, so the clone and the bot must share child order; this
        // copies which parts are shown and each mesh's material.
        for(int i = 0; i < bodyFromPool.transform.childCount; i++) {
            bodyFromPool.transform.GetChild(i).gameObject.SetActive(bot.transform.GetChild(i).gameObject.activeSelf);
            SkinnedMeshRenderer renderer = bodyFromPool.transform.GetChild(i).gameObject.GetComponent<SkinnedMeshRenderer>();
            SkinnedMeshRenderer botRenderer = bot.transform.GetChild(i).gameObject.GetComponent<SkinnedMeshRenderer>();

            if (renderer != null && botRenderer != null) {
                renderer.material = botRenderer.material;
            }
        }

        // The bot's own meshes go off before the clone's come back, so only one body is visible.
        cc.SetSkinnedMeshRenderers(false);
        foreach (SkinnedMeshRenderer botSkin in botSkins) {
            botSkin.enabled = true;
        }

        if(cc.Team == 0) {
            team0BodyIndex++;
        }

        if(cc.Team == 1) {
            team1BodyIndex++;
        }

        // With bodyCount 36, the 37th death on a team reuses clone 0, pulling that corpse to the
        // new spot.
        if(team0BodyIndex >= bodyCount) {
            team0BodyIndex = 0;
        }

        if(team1BodyIndex >= bodyCount) {
            team1BodyIndex = 0;
        }
    }
}
