/*
 * Component holding only a public int-to-int dictionary, initially empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class FastGUIOutput : MonoBehaviour
{
    public Dictionary<int, int> references = new Dictionary<int, int>();
}
