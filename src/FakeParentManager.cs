/*
 * Makes effects follow other objects without reparenting them. A lazily created singleton keeps
 * index-aligned lists of effects and targets, and Update copies each target's position onto its
 * effect every frame. Hide, Show and ExChange look entries up by target, so every effect bound to
 * one target switches or retargets together.
 */
using UnityEngine;
using System.Collections.Generic;
using MExtensions;

public class FakeParentManager : MonoBehaviour
{
     private static FakeParentManager _Instance;
     public static FakeParentManager Instance
     {
         get
         {
             // Unity reports a destroyed manager as null, so a new one is created on the next
             // access.
             if (_Instance == null)
             {
                 _Instance = new GameObject("FakeParentManager").AddComponent<FakeParentManager>();
             }
             return _Instance;
         }
     }

     MDictionary<GameSFX, GameObject> parentsMap;

     void Awake()
     {
         parentsMap = new MDictionary<GameSFX, GameObject>();
     }

     void  OnDestroy()
     {
         MRelease.ClearAllObjectPoint(this);
     }

     void Update()
     {
         for (int i = parentsMap.Keys.Count - 1; i >= 0; i--)
         {
             // Only position is copied; the effect keeps its own rotation and scale.
             parentsMap.Keys[i].transform.position = parentsMap.Values[i].transform.position;
         }
     }

     public void Add(GameSFX gameSFX, GameObject gameObject)
     {
         parentsMap.Add(gameSFX, ref gameObject);
         // An effect bound to an inactive target starts hidden, matching the target.
         if (!gameObject.activeSelf) gameSFX.gameObject.SetActive(false);
     }

     public void Remove(GameSFX gameSFX)
     {
         parentsMap.Remove(gameSFX);
     }

     public bool Contains(GameSFX gameSFX)
     {
         return parentsMap.ContainsKey(gameSFX);
     }

     public void Hide(GameObject gameObject)
     {
        
         for (int i = parentsMap.Values.Count - 1; i >= 0; i--)
         {
             if (parentsMap.Values[i] == gameObject)
             {
                 parentsMap.Keys[i].gameObject.SetActive(false);
             }
         }
     }

     public void Show(GameObject gameObject)
     {
         for (int i = parentsMap.Values.Count - 1; i >= 0; i--)
         {
             if (parentsMap.Values[i] == gameObject)
             {
                 parentsMap.Keys[i].gameObject.SetActive(true);
                 parentsMap.Keys[i].ContinuePlay();
             }
         }
     }

     public void ExChange(GameObject a, GameObject b)
     {
         for (int i = parentsMap.Values.Count - 1; i >= 0; i--)
         {
             // Every entry following a now follows b from the next Update.
             if (parentsMap.Values[i] == a) parentsMap.Values[i] = b;
         }
     }
}
