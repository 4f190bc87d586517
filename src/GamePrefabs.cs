/*
 * Scene holder of shared prefabs and points; Prefabs is another name for the singleton Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePrefabs : MonoSingleton<GamePrefabs>
{
    public static GamePrefabs Prefabs => Instance;

    public List<Animal> allies = new List<Animal>();
    public List<Transform> carPoints = new List<Transform>();
    public GameObject childGrowUpParticles;
    public Mannequin mannequin;
}
