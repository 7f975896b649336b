using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
//container for infinite commander commands
public class CommandAINode : MonoBehaviour
{
}
