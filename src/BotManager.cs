/*
 * Picks a random point for a bot; returns null while the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotManager : MonoSingleton<BotManager>
{
    public List<Transform> points = new List<Transform>();

    public Transform GetTargetPoint(Bot bot) => points.RandomItem();
}
