/*
 * Adds a reward's amount to the coins stored in PlayerPrefs, looking the reward up by id; an
 * unknown id logs an error and pays nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameRewardsController : MonoSingleton<GameRewardsController>
{
    [Serializable]
    public class Reward
    {
        public string id;
        public int amount;
    }

    public List<Reward> rewards = new List<Reward> { new Reward { id = "completeTask", amount = 100 } };

    // Pays the reward in coins, kept in PlayerPrefs.
    public void GetReward(string id)
    {
        var reward = rewards.Find(r => r.id == id);
        if (reward == null)
        {
            Debug.LogError("Unknown reward: " + id);
            return;
        }
        // GetInt yields 0 when no coins are saved yet, so a first reward of 100 stores 100.
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + reward.amount);
    }
}
