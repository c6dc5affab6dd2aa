/*
 * Per-player match data kept in GameManager's list: roster, carried items, score and HP. Pickups
 * change these values and the win check compares them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerStat
{
    [Header("PlayerStatus")]
    public PlayerRoster playerRoster;
    public Item itemSlot;
    public Item maskSlot;
    public int score;
    public bool isMaskWear;
    public int HP;

    [Header("Combat System")]
    public List<AttackMove> groundCombos; // ถ้าอยากให้แก้ Combo กับท่าโจมตีได้ ให้เก็บตัวแปรนี้แยกมาไว้ใน Player Stat
}
