/*
 * Data record pairing a prefab and its name with two untyped collections.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoolObjectModel
{
    public GameObject Prefab;
    public string PrefabName;
    public ArrayList All;
    public Stack Available;
}
