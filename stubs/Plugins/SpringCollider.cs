// Stand-in for the spring-bone library's SpringCollider component: src only keeps a reference to it.
using UnityEngine;

public class SpringCollider : MonoBehaviour
{
}
