// Stand-in for the spring-bone library's SpringManager component: src only keeps a reference to it.
using UnityEngine;

public class SpringManager : MonoBehaviour
{
}
