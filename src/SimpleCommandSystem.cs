/*
 * Gives a player character a squad command system for nearby same-team bots, plus a marker that
 * floats above each commanded bot. vThirdPersonCommandInput builds a ring of follow anchors
 * parented to the character, a ring of move-to points under a movable root, and one spawned agent
 * node per anchor; bots are handed the agent nodes, which are pointed at one ring or the other
 * depending on the order. The command rose UI is handed this component through
 * AssignCallbacksToCommandInput, and each public Make order first prunes the bot list. A per-frame
 * coroutine opens and closes the rose on the command key until the character dies, then dismisses
 * the squad and destroys the nodes. vThirdPersonCommandIconController is looked up on each bot to
 * show, hide and tint its marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Invector.CharacterController;

/// <summary>
/// Spawns one marker per object, height units above it, and keeps it hidden with its update loop
/// off until SetCommandNodePrefabVisibility turns it on.
/// </summary>
public class vThirdPersonCommandIconController : MonoBehaviour
{
    public GameObject underCommandNodePrefab;
    private GameObject underCommandNodeInstance;
    private MeshRenderer underCommandNodeMesh;
    private CommandedSoliderNodeController nodeController;
    /// <summary>
    /// Static, so every icon controller places its marker under one scene object, created by
    /// whichever Awake first finds it missing.
    /// </summary>
    private static GameObject container;
    public float height = 2.5f;

    public void Awake()
    {
        InitializeContainer();
        // The marker is parented to the shared container rather than to this object, so it does
        // not inherit this object's transform.
        underCommandNodeInstance = Instantiate(underCommandNodePrefab, transform.position + Vector3.up * height, transform.rotation, container.transform);
        underCommandNodeMesh = underCommandNodeInstance.GetComponentInChildren<MeshRenderer>();
        nodeController = underCommandNodeInstance.GetComponentInChildren<CommandedSoliderNodeController>();
        nodeController.SetProperties(gameObject, height);
        nodeController.SetUpdateLoop(false);
        SetCommandNodePrefabVisibility(false);
    }

    private void InitializeContainer()
    {
        if (container == null)
        {
            container = new GameObject("CommandedSoldierIconNodeContainer");
        }
    }

    /// <summary>
    /// Mesh and node-controller update loop are switched together, so a shown marker is always
    /// updating and a hidden one is not.
    /// </summary>
    public void SetCommandNodePrefabVisibility(bool value)
    {
        underCommandNodeMesh.enabled = value;
        nodeController.SetUpdateLoop(value);
    }

    public void SetMeshRendererColor(Color color)
    {
        underCommandNodeMesh.material.color = color;
    }
}

public class vThirdPersonCommandInput : MonoBehaviour
{
    [Header("Influcence")]
    public float influenceRadius = 20f;

    [Header("Prefabs")]
    public GameObject commandFollowNodePrefab;
    public GameObject followNodeAnchorsRootPrefab;
    public GameObject followEffectPrefab;
    public GameObject moveToPrefab;

    [Header("Node Spread")]
    public float followNodeRadius = 5f;
    public float moveToNodeRadius = 5f;


    private vThirdPersonController cc;
    private vThirdPersonInput input;
    private BasicCommandRoseUI commandRoseUI;
    private UIRoot uiRoot;
    /// <summary>
    /// Rebuilt as a new list by UpdateCommandedBotList, so destroyed bots and bots no longer being
    /// commanded drop out before each order.
    /// </summary>
    private List<BasicBotController> controlledBots = new List<BasicBotController>();
    
    private List<GameObject> followNodes = new List<GameObject>();
    private List<GameObject> moveToNodes = new List<GameObject>();
    /// <summary>
    /// One spawned node per follow anchor; bots follow these nodes, and the nodes themselves are
    /// retargeted at follow anchors or move-to points.
    /// </summary>
    private List<GameObject> agentNodes = new List<GameObject>();

    /// <summary>
    /// Taken from the follow-anchor prefab's child count; the move-to ring and the agent nodes are
    /// built with the same count, so all three lists are equally long.
    /// </summary>
    private int nodeCount;
    /// <summary>
    /// One cursor shared by all four GetNext methods; the equal list lengths keep it in range for
    /// each, and wherever one pass leaves it is where the next pass starts.
    /// </summary>
    private int currentNodeIndex;
    private GameObject followNodeRoot;
    private GameObject followEffect;
    private GameObject moveToRoot;
    private GameObject moveToIcon;
    /// <summary>
    /// Colour last applied to the bot markers, reused for bots that join later.
    /// </summary>
    private Color lastColor = Color.green;
    

    private Coroutine MoveToIconLookAtCoroutine;

    /// <summary>
    /// Order matters: cc must be set before the anchors are parented to it, and nodeCount must come
    /// from the anchors before the move-to ring is built. Agent nodes are spawned only once the
    /// character stops parachuting.
    /// </summary>
    public void Initialize()
    {
        InitializeInput();
        InitializeCC();
        InitializeFollowNodes();
        InitializeMoveToNodes();
        InitializeUIButtonHookup();
        BeginUpdateLoopForPlayer();
        StartCoroutine(BeginAgentFollowWhenNotAirborne());
    }

    /// <summary>
    /// Restarts the key loop and re-points the existing agent nodes at the follow anchors; no nodes
    /// are created here.
    /// </summary>
    public void Reinitialize()
    {
        BeginUpdateLoopForPlayer();
        MakeAgentNodesFollowPlayer();
    }

    IEnumerator BeginAgentFollowWhenNotAirborne()
    {
        while (cc.isParachuting)
        {
            yield return 0;
        }
        InitializeAgents();
        MakeAgentNodesFollowPlayer();
    }

    private void InitializeAgents()
    {
        agentNodes.Clear();
        for (int i = 0; i < nodeCount; i++)
        {
            GameObject instance = Instantiate(commandFollowNodePrefab, transform.position, transform.rotation);
            agentNodes.Add(instance);
        }
    }

    /// <summary>
    /// Each agent node takes the next follow anchor; with 4 nodes and the cursor at 0, nodes 0 to 3
    /// get anchors 0 to 3 and the cursor ends back at 0.
    /// </summary>
    private void MakeAgentNodesFollowPlayer()
    {
        foreach (var agent in agentNodes)
        {
            CommandFollowNode node = agent.GetComponent<CommandFollowNode>();
            node.SetFollowTarget(GetNextFollowNode());
            node.BeginFollowingTarget();
        }
    }

    private void MakeAgentNodesMoveToMoveTarget()
    {
        foreach (var agent in agentNodes)
        {
            CommandFollowNode node = agent.GetComponent<CommandFollowNode>();
            node.SetFollowTarget(GetNextMoveToNode());
            node.BeginFollowingTarget();
        }
    }

    /// <summary>
    /// UIRoot and the rose are looked up only if not already cached; the label starts at Follow
    /// because agent nodes begin by following the player.
    /// </summary>
    private void InitializeUIButtonHookup()
    {
        if (uiRoot == null)
        {
            uiRoot = FindObjectOfType<UIRoot>();
        }
        if (commandRoseUI == null)
        {
            commandRoseUI = uiRoot.getCommandRoseUI().GetComponent<BasicCommandRoseUI>();
        }
        commandRoseUI.AssignCallbacksToCommandInput(this);
        commandRoseUI.SetCurrentOrderText("Follow");
    }
    /// <summary>
    /// Null entries and bots without an icon controller are skipped; the colour is remembered even
    /// if no marker was updated.
    /// </summary>
    public void SetCommandedSoldierNodeProperties(bool visibility, Color color)
    {
        foreach(var bot in controlledBots)
        {
            if (bot == null)
            {
                continue;
            }
            vThirdPersonCommandIconController iconController = bot.GetComponent<vThirdPersonCommandIconController>();
            if (iconController != null)
            {
                iconController.SetCommandNodePrefabVisibility(visibility);
                iconController.SetMeshRendererColor(color);
            }    
        }
        lastColor = color;
    }

    private void InitializeInput()
    {
        input = gameObject.GetComponent<vThirdPersonInput>();
    }

    private void InitializeCC()
    {
        cc = gameObject.GetComponent<vThirdPersonController>();
    }

    public void BeginUpdateLoopForPlayer()
    {
        StartCoroutine(UpdateLoopForPlayerCoroutine());

    }

    private void InitializeMoveToNodes()
    {
        moveToRoot = new GameObject("MoveToRoot"); //node point that you move to
        moveToRoot.transform.position = Vector3.zero;
        for (int i = 0; i < nodeCount; i++)
        {
            // Spreads points evenly on a circle: with 4 nodes and radius 5 the angles are 0, π/2,
            // π and 3π/2, giving local offsets (5,0,0), (0,0,5), (-5,0,0) and (0,0,-5).
            float angle = i * Mathf.PI * 2f / nodeCount;

            Vector3 newPos = new Vector3(Mathf.Cos(angle) * moveToNodeRadius, 0, Mathf.Sin(angle) * moveToNodeRadius) + moveToRoot.transform.position;
            GameObject node = new GameObject("MoveToNode");
            node.transform.position = newPos;
            node.transform.rotation = Quaternion.identity;
            node.transform.SetParent(moveToRoot.transform);
            moveToNodes.Add(node);
        }
        // The icon is a child of moveToRoot, so it moves with the root and is destroyed along with
        // it.
        moveToIcon = Instantiate(moveToPrefab, Vector3.zero, transform.rotation, moveToRoot.transform);
        moveToIcon.SetActive(false);
    }

    private void InitializeFollowNodes()
    {
        followNodeRoot = Instantiate(followNodeAnchorsRootPrefab, transform.position, transform.rotation);
        // The anchors come from the prefab's children, so their number and layout set the squad's
        // slot count.
        nodeCount = followNodeRoot.transform.childCount;
        for (int i = 0; i < followNodeRoot.transform.childCount; i ++)
        {
            followNodes.Add(followNodeRoot.transform.GetChild(i).gameObject);
        }
        // Zero local offset under the character makes the anchors travel with it.
        followNodeRoot.transform.SetParent(cc.transform);
        followNodeRoot.transform.localPosition = Vector3.zero;
        followEffect = Instantiate(followEffectPrefab, cc.transform.position, Quaternion.Euler(Vector3.zero), cc.transform);
    }

    /// <summary>
    /// Runs once per frame while the character lives; after death it dismisses the squad, destroys
    /// the nodes, closes the rose and hides the move-to icon.
    /// </summary>
    IEnumerator UpdateLoopForPlayerCoroutine()
    {
        while(!cc.isDead)
        {
            SetCommandRoseVisibility();
            yield return null;
        }
        DismissAllControlledBots();
        DestroyNodes();
        commandRoseUI.TurnOff();
        DisableMoveToIcon();
    }

    /// <summary>
    /// Ignored while parachuting; key down opens the rose and freezes mouse input, key up closes it
    /// and unfreezes.
    /// </summary>
    private void SetCommandRoseVisibility()
    {
        if(cc.isParachuting)
        {
            return;
        }
        if (Input.GetKeyDown(input.commandInput))
        {
            commandRoseUI.TurnOn();
            input.SetFreezeMouseInput(true);
        }
        if (Input.GetKeyUp(input.commandInput))
        {
            commandRoseUI.TurnOff();
            input.SetFreezeMouseInput(false);
        }
    }

    /// <summary>
    /// Agent nodes are retargeted at the follow anchors first, then each bot is handed the next
    /// agent node in turn, so more bots than nodes wrap round and share nodes.
    /// </summary>
    public void MakeBotsFollowThisCC()
    {
        UpdateCommandedBotList();
        DisableMoveToIcon(); //if you are switching to follow these entities, these cannot & should not move to the point

        MakeAgentNodesFollowPlayer();
        foreach (var bot in controlledBots)
        {
            bot.HoldPosition(false);
            bot.FollowPlayer(GetNextFollowAgentNode());
        }
        cc.animator.SetTrigger("isInteracting");
    }

    public void MakeBotsJoinSquad()
    {
        UpdateCommandedBotList();
        cc.animator.SetTrigger("isInteracting");
        Collider[] overlappingColliders = Physics.OverlapSphere(transform.position, influenceRadius);
        BasicBotController selfBot = gameObject.GetComponent<BasicBotController>();

        foreach (Collider collider in overlappingColliders)
        {
            // GetComponentInParent lets colliders on child objects resolve to their bot; a bot
            // with several colliders is handled once per collider, each pass taking the next agent
            // node.
            BasicBotController bot = collider.gameObject.GetComponentInParent<BasicBotController>();
            if (bot != null && bot.GetComponent<vThirdPersonController>().Team == cc.Team && selfBot != bot)
            {
                bot.FollowPlayer(GetNextFollowAgentNode());
                // followingPlayer is read after FollowPlayer, so only bots that took the order
                // join, and Contains keeps them from being listed twice.
                if (!controlledBots.Contains(bot) && bot.followingPlayer)
                {
                    controlledBots.Add(bot);
                }
            }
        }
        PlayOrangeEffect();
        // Newly joined bots get their markers shown in the current colour.
        SetCommandedSoldierNodeProperties(true, lastColor);
    }

    public void MakeBotsHoldPosition()
    {
        UpdateCommandedBotList();
        DisableMoveToIcon();
        foreach (var bot in controlledBots)
        {
            bot.HoldPosition(false);
        }
        cc.animator.SetTrigger("isInteracting");
        // Moving the root to the player centres the move-to ring on the player's current spot.
        moveToRoot.transform.position = transform.position;
        MakeAgentNodesMoveToMoveTarget();
        foreach (var bot in controlledBots)
        {
            bot.MoveToCommandedPosition(GetNextMoveToAgentNode());
        }
    }

    public void MakeBotsGoToPositionAtCrosshair()
    {
        UpdateCommandedBotList();
        // Agent nodes are re-pointed before the raycast, so if nothing is hit within 5000 units
        // they target the ring where it last stood and the bots get no new move order.
        MakeAgentNodesMoveToMoveTarget();
        foreach (var bot in controlledBots)
        {
            bot.HoldPosition(false);
        }
        cc.animator.SetTrigger("isInteracting");
        if (Physics.Raycast(input.tpCamera.transform.position, input.tpCamera.transform.forward, out RaycastHit hit, 5000)) //find what we're pointing at
        {
            moveToRoot.transform.position = hit.point; //move the node to the position we hit
            EnableMoveToIcon();
            MakeAgentNodesMoveToMoveTarget();
            foreach (var bot in controlledBots)
            {
                bot.MoveToCommandedPosition(GetNextMoveToAgentNode());
            }
        }
    }

    private void EnableMoveToIcon()
    {
        moveToIcon.SetActive(true);
        // Keeps turning the icon toward the player every frame until StopMoveToIconCoroutine stops
        // it; an earlier order's turning is stopped first.
        StopMoveToIconCoroutine();
        MoveToIconLookAtCoroutine = StartCoroutine(MakeMoveToIconLookAtPlayer());
    }

    /// <summary>
    /// Never ends on its own; the null checks cover the icon or character having been destroyed
    /// while it runs.
    /// </summary>
    IEnumerator MakeMoveToIconLookAtPlayer()
    {
        while(true)
        {
            if (moveToIcon != null && cc != null)
            {
                moveToIcon.transform.LookAt(cc.gameObject.transform);
            }
            yield return 0;
        }
    }

    private void DisableMoveToIcon()
    {
        // The icon may already be gone once DestroyNodes has removed moveToRoot.
        if (moveToIcon != null)
        {
            moveToIcon.SetActive(false);
        }
        StopMoveToIconCoroutine();
    }

    private void StopMoveToIconCoroutine()
    {
        if (MoveToIconLookAtCoroutine != null)
        {
            StopCoroutine(MoveToIconLookAtCoroutine);
        }
    }

    /// <summary>
    /// Prunes the list, then tells each remaining bot to take cover; MakeBotsStandup below does the
    /// same with StandUp.
    /// </summary>
    public void MakeBotsTakeCover()
    {
        UpdateCommandedBotList();
        if (controlledBots == null)
        {
            return;
        }
        foreach (var bot in controlledBots)
        {
            if (bot != null)
            {
                bot.TakeCover();
            }
        }
    }

    public void MakeBotsStandup()
    {
        UpdateCommandedBotList();
        if (controlledBots == null)
        {
            return;
        }
        foreach (var bot in controlledBots)
        {
            if (bot != null)
            {
                bot.StandUp();
            }
        }
    }

    /// <summary>
    /// Wraps by list length: with 4 nodes, a cursor of 3 returns node 3 and resets to 0.
    /// </summary>
    private GameObject GetNextMoveToAgentNode()
    {
        GameObject node = agentNodes[currentNodeIndex];
        currentNodeIndex++;
        if (currentNodeIndex > agentNodes.Count - 1)
        {
            currentNodeIndex = 0;
        }
        return node;
    }

    /// <summary>
    /// Same as GetNextMoveToAgentNode; both draw from agentNodes and advance the shared cursor.
    /// </summary>
    private GameObject GetNextFollowAgentNode()
    {
        GameObject node = agentNodes[currentNodeIndex];
        currentNodeIndex++;
        if (currentNodeIndex > agentNodes.Count - 1)
        {
            currentNodeIndex = 0;
        }
        return node;
    }

    private GameObject GetNextMoveToNode()
    {
        GameObject node = moveToNodes[currentNodeIndex];
        currentNodeIndex++;
        if (currentNodeIndex > moveToNodes.Count - 1)
        {
            currentNodeIndex = 0;
        }
        return node;
    }

    private GameObject GetNextFollowNode()
    {
        GameObject node = followNodes[currentNodeIndex];
        currentNodeIndex++;
        if (currentNodeIndex > followNodes.Count - 1)
        {
            currentNodeIndex = 0;
        }
        return node;
    }

    /// <summary>
    /// Releases every bot from command, hides the move-to icon and empties the list.
    /// </summary>
    public void DismissAllControlledBots()
    {
        foreach (var bot in controlledBots)
        {
            // Runs a full pass over the list on each iteration, hiding every marker and resetting
            // the remembered colour to green.
            SetCommandedSoldierNodeProperties(false, Color.green);
            bot.DismissFromCommand();
        }
        DisableMoveToIcon();
        controlledBots.Clear();
    }

    /// <summary>
    /// Agent nodes are standalone objects and need destroying one by one; the move-to points and
    /// icon go with moveToRoot.
    /// </summary>
    private void DestroyNodes()
    {
        foreach (var node in agentNodes)
        {
            Destroy(node);
        }
        Destroy(moveToRoot);
        Destroy(followEffect);
    }
    /// <summary>
    /// Static, so one 256-entry buffer is shared by all instances; hits beyond 256 are not
    /// reported.
    /// </summary>
    static private RaycastHit[] capsuleHits = new RaycastHit[256];
    /// <summary>
    /// Once a second, sweeps a capsule of radius 20 from the main camera along its view on the
    /// Player layer and makes the first other-team character found the attack target of every
    /// commanded bot.
    /// </summary>
    IEnumerator CastCapsuleToUpdateAttackTargets()
    {
        float capsuleLength = 200f;
        float capsuleRadius = 20f;
        int layerMask = LayerMask.GetMask("Player");
        Transform cameraTransform = Camera.main.transform; //cached values

        while (!cc.isDead) //frame loop
        {
            Vector3 capsuleStart = cameraTransform.position;
            Vector3 capsuleEnd = capsuleStart + cameraTransform.forward * capsuleLength;
            Vector3 direction = (capsuleEnd - capsuleStart).normalized;

            // The returned count says how many buffer entries are valid, so only those are read
            // below.
            int hits = Physics.CapsuleCastNonAlloc(capsuleStart, capsuleEnd, capsuleRadius, direction, capsuleHits, capsuleLength, layerMask); //getting all hits

            Debug.DrawLine(capsuleStart, capsuleEnd, Color.black, 1);

            for (int i = 0; i < hits; i++)
            {
                if (capsuleHits[i].transform == null)
                {
                    continue;
                }
                vThirdPersonController ccHit = capsuleHits[i].transform.gameObject.GetComponent<vThirdPersonController>();
                if (ccHit != null && ccHit.Team != this.cc.Team) //we hit an actual other bot vs the player
                {
                    AssignAttackTargetToCommandedBots(ccHit);
                    break;
                }
            }
            yield return new WaitForSeconds(1f); //per second, we update as to not waste too much processing
        }
    }

    /// <summary>
    /// Every commanded bot gets the same target, replacing any earlier one.
    /// </summary>
    private void AssignAttackTargetToCommandedBots(vThirdPersonController ccHit)
    {
        foreach (var bot in controlledBots)
        {
            Debug.Log(bot.gameObject.name + " is being told to attack " + ccHit.gameObject.name);
            bot.attackTarget = ccHit.gameObject;
        }
    }

    /// <summary>
    /// Each effect grows out to influenceRadius in its colour, showing the area a squad order
    /// reaches.
    /// </summary>
    private void PlayGreenEffect()
    {
        followEffect.gameObject.GetComponent<CommandFollowNodeEffect>().StartSizeGrowCoroutine(Color.green, influenceRadius);
    }

    private void PlayBlueEffect()
    {
        followEffect.gameObject.GetComponent<CommandFollowNodeEffect>().StartSizeGrowCoroutine(Color.blue, influenceRadius);
    }

    private void PlayRedEffect()
    {
        followEffect.gameObject.GetComponent<CommandFollowNodeEffect>().StartSizeGrowCoroutine(Color.red, influenceRadius);
    }

    private void PlayOrangeEffect()
    {
        followEffect.gameObject.GetComponent<CommandFollowNodeEffect>().StartSizeGrowCoroutine(new Color(1f, 0.64f, 0f), influenceRadius);
    }

    /// <summary>
    /// Builds a fresh list holding only live bots whose beingCommanded flag is still set, then
    /// swaps it in.
    /// </summary>
    void UpdateCommandedBotList()
    {
        if(controlledBots == null) //if its been reset, return
        {
            return;
        }

        var newBotList = new List<BasicBotController>();
        foreach (var bot in controlledBots)
        {
            if (bot != null)
            {
                if (bot.beingCommanded) //if I killed the bot, this will be false in the on ondeath callback, so it'll never be a part of the command list again
                {
                    newBotList.Add(bot); //lose the dead bots
                }
            }               
        }
        controlledBots = newBotList;
    }
}
