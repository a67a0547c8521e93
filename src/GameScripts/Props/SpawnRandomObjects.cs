/*
 * Activates at most one randomly chosen object from the list and hides the rest, once per
 * instance. seedRandom must be assigned first, and the same seed repeats the same choice.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class SpawnRandomObjects : MonoBehaviour {


    [HideInInspector]
    public System.Random seedRandom;


    public List<GameObject> prefabList = new List<GameObject>();
    [HideInInspector]
    public int prefabIndex;

    private bool randomised = false;

    public void Randomize()
    {
        if(randomised == false)
        {
            foreach (GameObject obj in prefabList)
            {

                if (obj == null)
                {
                    continue;
                }

                obj.SetActive(false);
            }

            // Next's upper bound is exclusive, so the index runs from 0 to Count minus 1.
            prefabIndex = seedRandom.Next(0, prefabList.Count);

            if (prefabList[prefabIndex] != null)
            {
                prefabList[prefabIndex].SetActive(true);
            }

            randomised = true;
        }
    }
}
