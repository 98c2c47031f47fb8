// Stand-in for the spring-bone library's SpringBone component: src only keeps a reference to it.
using UnityEngine;

public class SpringBone : MonoBehaviour
{
}
