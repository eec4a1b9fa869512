/*
 * Serializable record pairing a role name with a coin count.
 */
using System;
using UnityEngine;

[Serializable]
public class AvatarCoin
{
    public string role;
    public int coins;
}
