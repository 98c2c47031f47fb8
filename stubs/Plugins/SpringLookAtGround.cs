// Stand-in for the spring-bone library's SpringLookAtGround component: src only keeps a reference to it.
using UnityEngine;

public class SpringLookAtGround : MonoBehaviour
{
}
