/*
 * Keeps a spawned die with the name, material, spawn point and force of its throw, forwarding
 * rolling and value to its Die component so ReRoll can repeat that throw.
 */
using UnityEngine;

class RollingDie
{
    public GameObject gameObject;
    public Die die;
    public string mat;
    public Vector3 spawnPoint;
    public Vector3 force;

    public bool rolling { get { return die.rolling; } }
    public int value { get { return die.value; } }

    public string name = "";

    public RollingDie(GameObject gameObject, string name, string mat, Vector3 spawnPoint, Vector3 force)
    {
        this.gameObject = gameObject;
        this.name = name;
        this.mat = mat;
        this.spawnPoint = spawnPoint;
        this.force = force;
        this.die = (Die)gameObject.GetComponent(typeof(Die));
    }
    public void ReRoll()
    {
        // An empty name skips the reroll, leaving the existing object in place.
        if (name != "")
        {
            Object.Destroy(gameObject);
            Dice.Roll(name, mat, spawnPoint, force);
        }
    }
}
